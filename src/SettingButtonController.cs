/*
 * Settings menu handlers. One toggle shows or hides the button group. The volume toggle flips
 * CameraController.audioEnabled, swaps the icon, saves the choice and starts or stops the main
 * camera's music.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingButtonController : MonoBehaviour {
    public GameObject buttons;
    public GameObject volumeOnOff;
    public Sprite volOn;
    public Sprite volOff;

    private void Start() {
        // The icon matches the stored audio state when the menu loads.
        if (CameraController.audioEnabled)
            volumeOnOff.GetComponent<Image>().sprite = volOn;
        else {
            volumeOnOff.GetComponent<Image>().sprite = volOff;
        }
    }

    public void Changer(){
        if (buttons.activeSelf)
            buttons.SetActive(false);
        else
            buttons.SetActive(true);
    }

    public void Volume(){
        if (CameraController.audioEnabled){
            volumeOnOff.GetComponent<Image>().sprite = volOff;
            CameraController.audioEnabled = false;
            // Either branch writes 0, so the key is created if it is missing. The Save call at the
            // end writes it to disk so the choice survives a restart.
            if (PlayerPrefs.HasKey("audio"))
                PlayerPrefs.SetInt("audio", 0);
            else
                PlayerPrefs.SetInt("audio", 0);
            
            Camera.main.GetComponent<AudioSource>().Stop();
        }
        else{
            volumeOnOff.GetComponent<Image>().sprite = volOn;
            CameraController.audioEnabled = true;
            if (PlayerPrefs.HasKey("audio"))
                PlayerPrefs.SetInt("audio", 1);
            else
                PlayerPrefs.SetInt("audio", 1);
            
            Camera.main.GetComponent<AudioSource>().Play();
        }

        PlayerPrefs.Save();
    }
}
