/*
 * Checks once, on Awake, whether a web request succeeds, and records the result in the static
 * online flag, which is shared across instances, and on success also in stat. The request runs as
 * a coroutine, so online reads false until it completes.
 */
using UnityEngine;
using System.Collections;

public class CheckNet : MonoBehaviour {
    public string stat = "Offline";
    public static bool online = false;

    void Awake() {
        StartCoroutine(checkInternetConnection((isConnected) =>
        {
            if (!isConnected)
            {
                online = false;
            }
            else
            {
                online = true;
                stat = "Online";
            }
        }));
    }
    IEnumerator checkInternetConnection(System.Action<bool> action) {
        WWW www = new WWW("http://google.com");
        yield return www;
        if (www.error != null)
        {
            action(false);
        }
        else {
            action(true);
        }
    }
}
