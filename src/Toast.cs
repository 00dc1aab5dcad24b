/*
 * Hides its own object four seconds after each time it is enabled, so a shown toast disappears by
 * itself.
 */
using UnityEngine;
using System.Collections;

public class Toast : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }
    void OnEnable()
    {
        StartCoroutine(tip());
    }
    private IEnumerator tip()
    {

        yield return new WaitForSeconds(4);
        gameObject.SetActive(false);
    }
}
