/*
 * Holds a card's value and kind, shows its face or back by activating one of two sprite objects,
 * and moves it in the world.
 */
using UnityEngine;

public class Carta : MonoBehaviour
{
    public GameObject spriteCara;
    public GameObject spriteReverso;
    public int valor;
    public char tipo;

    public void Reverso()
    {
        spriteReverso.SetActive(true);
        spriteCara.SetActive(false);
    }

    public void Cara()
    {
        spriteCara.SetActive(true);   
        spriteReverso.SetActive(false);
    }

    /// <summary>
    /// Deactivates both sprites, so the card is invisible while its own object stays active.
    /// </summary>
    public void Ocultar()
    {
        spriteReverso.SetActive(false);
        spriteCara.SetActive(false);
    }

    public void CambiarPos(Vector3 newPos)
    {
        transform.position = newPos;
    }
}
