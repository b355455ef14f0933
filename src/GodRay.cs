/*
 * Fades in a set of ray sprites while spinning them constantly; Reset makes them transparent again
 * so Appear can replay the fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GodRay : MonoBehaviour
{
    public List<SpriteRenderer> spriteRenderers;
    public float speed = 1f;
    public void Appear()
    {
        StartCoroutine(CAppear());
    }

    public void Reset()
    {
        foreach (SpriteRenderer sr in spriteRenderers)
        {
            sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, 0);
        }
        
    }

    IEnumerator CAppear()
    {
        // The fade starts from the first renderer's alpha. From 0 it takes about 100 steps of
        // 0.01, and each step lasts at least one frame.
        float _alpha= spriteRenderers[0].color.a;
        while (_alpha < 1)
        {
            _alpha += 0.01f;


            foreach (SpriteRenderer sr in spriteRenderers)
            {
                sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, _alpha);
            }

            yield return new WaitForSeconds(.01f);
        }
    }

    private void Update()
    {
        // Rotates about the z axis at speed degrees per second.
        transform.Rotate(Vector3.forward * Time.deltaTime * speed);
    }
}
