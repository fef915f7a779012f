/*
 * A panel that is shown with Float and hidden with Close.
 */
using UnityEngine;

public class FloatingUI : MonoBehaviour
{
    public void Float()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
