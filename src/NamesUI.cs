/*
 * Shows the local and opposing player names in upper case.
 */
using UnityEngine;
using UnityEngine.UI;

public class NamesUI : MonoBehaviour
{

    [SerializeField] private Text myNameText;
    [SerializeField] private Text theirNameText;

    public void SetupNames(string myName, string theirName)
    {
        myNameText.text = myName.ToUpper();
        theirNameText.text = theirName.ToUpper();
    }
}
