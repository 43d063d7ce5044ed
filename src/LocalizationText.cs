/*
 * Sets the attached Text to the localized value for key once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationText : MonoBehaviour
{
    public string key = " ";
    // Use this for initialization
    void Start()
    {
        this.GetComponent<Text>().text = I18NManager.Instance.GetValue(key);
    }
}
