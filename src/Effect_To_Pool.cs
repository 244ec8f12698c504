using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Returns a pooled hit effect 0.3 s after each activation.
/// </summary>
public class Effect_To_Pool : MonoBehaviour
{
    private PoolObject _p;
    // Start is called before the first frame update
    void Start()
    {
        _p = GetComponent<PoolObject>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnEnable()
    {
        // OnEnable runs before Start on first activation, so _p may still be null when the
        // coroutine ends if Start has not run by then.
        StartCoroutine(ReturnToPool());
    }

    IEnumerator ReturnToPool()
    {
        yield return new WaitForSeconds(0.3f);

        _p.ReturnToPool();
    }
}
