/*
 * Reloads the active scene by its build index whenever the configured key, R by default, is
 * pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReloadSceneOnKeyDown : MonoBehaviour
{
    public KeyCode reloadKey = KeyCode.R;

    private void Update()
    {
        // 检查是否按下了重新加载场景的按键
        if (Input.GetKeyDown(reloadKey))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }
}
