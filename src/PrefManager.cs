/*
 * Keeps a sound on/off setting in PlayerPrefs under "Volumen" (1 on, 0 off) and applies it to the
 * active objects tagged "Audio" by setting each AudioSource volume to 0.4 or 0. Start stores 1 if
 * the key is missing, collects those objects once, then applies the stored value. VolumenSwitch
 * flips the value later and uses that same list. The volume button's first child image marks sound
 * on and its second marks it off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PrefManager : MonoBehaviour
{
    [SerializeField] private GameObject botonVolumen;
    List<GameObject> audios = new List<GameObject>();
    
    void Start()
    {
        if(!PlayerPrefs.HasKey("Volumen")){
            PlayerPrefs.SetInt("Volumen", 1);
        }
        audios.AddRange(GameObject.FindGameObjectsWithTag("Audio"));
        VolumenSwitchStart(PlayerPrefs.GetInt("Volumen"));
    }

    private void VolumenSwitchStart(int val)
    {
        if(val == 1){
            foreach(GameObject audio in audios){
                audio.GetComponent<AudioSource>().volume = 0.4f;
            }
            // Only the matching icon is enabled here; the other keeps its state from the scene.
            botonVolumen.transform.GetChild(0).GetComponent<Image>().enabled = true;
        }
        else{
            foreach(GameObject audio in audios){
                audio.GetComponent<AudioSource>().volume = 0f;
            }
            botonVolumen.transform.GetChild(1).GetComponent<Image>().enabled = true;
        }
    }
    public void VolumenSwitch()
    {
        // Any stored value other than 0 counts as on, so this switches to off.
        if(PlayerPrefs.GetInt("Volumen") == 0){
            foreach(GameObject audio in audios){
                audio.GetComponent<AudioSource>().volume = 0.4f;
            }
            botonVolumen.transform.GetChild(0).GetComponent<Image>().enabled = true;
            botonVolumen.transform.GetChild(1).GetComponent<Image>().enabled = false;
            PlayerPrefs.SetInt("Volumen", 1);
        }
        else{
            foreach(GameObject audio in audios){
                audio.GetComponent<AudioSource>().volume = 0f;
            }
            botonVolumen.transform.GetChild(1).GetComponent<Image>().enabled = true;
            botonVolumen.transform.GetChild(0).GetComponent<Image>().enabled = false;
            PlayerPrefs.SetInt("Volumen", 0);
        }
    }
}
