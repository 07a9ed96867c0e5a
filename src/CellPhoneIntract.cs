/*
 * Runs a phone screen with four panels: home, contacts, dial and call. Each Open method sets its
 * own flag, clears the other three and activates only its panel. DialPad appends text to
 * dialString, mirrors it in headerDial and counts appends in dialIndex. BackSpace trims by that
 * count, and Call copies the number to the call panel and resets both.
 */
using UnityEngine;
using UnityEngine.UI;

public class CellPhoneIntract : MonoBehaviour
{

    public CanvasGroup homeMenu;
    public Button[] menuButtons;
    public CanvasGroup contactsMenu;
    public CanvasGroup dialMenu;
    public CanvasGroup callMenu;

    public Text headerMenu;
    public Text headerDial;
    public Text headerCall;
    public Text callNames;

    public bool onHome;
    public bool onContacts;

    public bool onDial;
    public bool onCall;

    public string dialString;
    public int dialIndex;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OpenHome()
    {
        onHome = true;
        onContacts = false;
        onDial = false;
        onCall = false;

        homeMenu.gameObject.SetActive(true);
        contactsMenu.gameObject.SetActive(false);
        dialMenu.gameObject.SetActive(false);
        callMenu.gameObject.SetActive(false);
    }

    public void OpenContacts()
    {
        // Contacts stay closed while digits are typed on the dial pad; other menus open them.
        if (onDial && dialIndex > 0)
            return;
        onHome = false;
        onContacts = true;
        onDial = false;
        onCall = false;

        homeMenu.gameObject.SetActive(false);
        contactsMenu.gameObject.SetActive(true);
        dialMenu.gameObject.SetActive(false);
        callMenu.gameObject.SetActive(false);
    }

    public void OpenDial()
    {
        onHome = false;
        onContacts = false;
        onDial = true;
        onCall = false;

        homeMenu.gameObject.SetActive(false);
        contactsMenu.gameObject.SetActive(false);
        dialMenu.gameObject.SetActive(true);
        callMenu.gameObject.SetActive(false);
    }

    public void OpenCall()
    {
        onHome = false;
        onContacts = false;
        onDial = false;
        onCall = true;

        homeMenu.gameObject.SetActive(false);
        contactsMenu.gameObject.SetActive(false);
        dialMenu.gameObject.SetActive(false);
        callMenu.gameObject.SetActive(true);
    }

    public void DialPad(string alphabet)
    {
        // dialIndex counts DialPad calls. BackSpace treats it as the text length, and OpenContacts
        // refuses to open while it is above zero on the dial panel.
        dialIndex++;
        dialString = dialString + alphabet;
        headerDial.text = dialString;

    }

    public void Call()
    {
        headerCall.text = dialString;
        callNames.text = "Calling..";

        // Resetting the buffer and count after copying lets the next number start empty. It also
        // lets OpenContacts open from the dial panel again.
        dialString = string.Empty;
        dialIndex = 0;
        headerDial.text = dialString;
    }

    public void HeaderMenu(string _header)
    {
        headerMenu.text = _header;
    }

    public void BackSpace()
    {
        if (dialIndex != 0)
        {
            dialIndex--;

            // Remove(dialIndex) keeps the first dialIndex characters. For example, "123" with
            // dialIndex 3 becomes 2 and gives "12". This holds while each DialPad call adds one
            // character.
            string _string = headerDial.text.Remove(dialIndex);
            headerDial.text = _string;
            dialString = _string;
        }
    }
}
