/*
 * Keeps a single particle effect that follows the mouse and emits while the left button is held.
 * The first instance keeps its parent Canvas alive across scene loads, and any later copy destroys
 * itself.
 */
using UnityEngine;

public class ClickEffect : MonoBehaviour
{
    private static ClickEffect instance;
    private ParticleSystem particle;
    private RezTween timer;

    void Start()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject.GetComponentInParent<Canvas>().gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        particle = GetComponent<ParticleSystem>();
        // Stopped at start so it emits only while clicking.
        particle.Stop();
    }

    void Update()
    {
        transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        if (Input.GetMouseButtonDown(0))
        {
            particle.Play();
        }
        if (Input.GetMouseButtonUp(0))
        {
            particle.Stop();
        }
    }

}
