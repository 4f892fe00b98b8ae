/*
 * Wraps SceneManager.LoadScene by scene name and Application.Quit in two public instance methods.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class SceneController : MonoBehaviour

{

    public void LoadScene(string sceneName)

    {

        SceneManager.LoadScene(sceneName);

    }

    public void QuitGame()

    {

        Application.Quit();

    }

}
