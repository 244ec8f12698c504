/*
 * Returns this object to its pool. Items that were parented to platform anchors go back under the
 * pool root, and deactivation marks the copy free for reuse.
 */
using UnityEngine;

[AddComponentMenu("Pool/PoolObject")]
public class PoolObject : MonoBehaviour{
    public void ReturnToPool(){
        if (gameObject.tag == "GoodEat" || gameObject.tag == "BadEat" || gameObject.tag == "trap" ||
            gameObject.tag == "Effect")
            gameObject.transform.SetParent(PoolManager.objectsParent.transform);

        gameObject.transform.position = new Vector3(7, -1.7f, 0);
        gameObject.SetActive(false);
    }
}
