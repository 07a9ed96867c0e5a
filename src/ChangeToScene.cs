using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeToScene : MonoBehaviour
{
    /// <summary>
    /// Simple script that Loads the scene when called from other objects.
    /// </summary>


    public void ToScene(string _scene)
    {
        // Loads by name, replacing the current scene.
        SceneManager.LoadScene(_scene);
    }

    public void Quit()
    {
        // Has no effect inside the editor.
        Application.Quit();
    }

}
