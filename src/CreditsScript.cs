/*
 * Plays the credits as one coroutine. After two frames it starts the credits music and fades the
 * covering canvas out over about a second. It then holds for holdTime seconds, stops the music,
 * fades the canvas back in and loads the menu scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class CreditsScript : MonoBehaviour
{
    public CanvasGroup canvas;

    public float holdTime = 10f;

    private void Awake()
    {
        canvas.alpha = 1f;
        StartCoroutine(CreditsRoutine());
    }

    IEnumerator CreditsRoutine()
    {
        yield return 0;
        yield return 0;

        AudioController.PlayMusic("commercial_instrumental", 1f, 0, 0f);

        while (canvas.alpha > 0f)
        {
            canvas.alpha = canvas.alpha - 1f * Time.deltaTime;
            yield return 0;
        }

        yield return new WaitForSeconds(holdTime);

        AudioController.StopMusic(1f);

        while (canvas.alpha < 1f)
        {
            canvas.alpha = canvas.alpha + 1f * Time.deltaTime;
            yield return 0;
        }

        SceneManager.LoadScene("menu");
    }
}
