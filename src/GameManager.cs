using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public class GameManager : MonoBehaviour
{
    [Header("Páneles")]
    [SerializeField] private GameObject panelApuesta;
    [SerializeField] private GameObject panelSplit;
    [SerializeField] private GameObject panelVeredicto;
    [SerializeField] private GameObject panelReinicio;

    [Header("Botones")]
    [SerializeField] private GameObject botonSplit;
    [SerializeField] private GameObject botonDoblar;
    [SerializeField] private GameObject botonPedir;
    [SerializeField] private GameObject botonPasar;
    [SerializeField] private GameObject botonComenzar;

    [Header("Audios")]
    [SerializeField] private AudioSource cartaSound;
    [SerializeField] private AudioSource barajarSound;
    [SerializeField] private AudioSource coinsSound;
    [SerializeField] private AudioSource coinsFinalSound;
    [SerializeField] private AudioSource clickSound;

    [Header("Texto")]
    [SerializeField] private GameObject BarajandoTxt;
    [SerializeField] private GameObject dineroEnJuegoTxt;
    [SerializeField] private Text dineroTotalTxt;
    [SerializeField] private Text dineroApuestaTxt;
    [SerializeField] private Text veredictoTxt;

    [Header("Manos")]
    [SerializeField] private Transform[] PManoJ;
    [SerializeField] private Transform[] PManoJSplit;
    [SerializeField] private Transform[] PManoC;
    
    //Se almacenarán los objetos del tipo carta
    private GameObject[] cartas;
    /// <summary>
    /// The dealer's face-down card, turned face-up when the player stands.
    /// </summary>
    private GameObject cartaVolteada;
    /// <summary>
    /// The player's first dealt card, compared by tipo with the second to offer a split.
    /// </summary>
    private GameObject cartaGuardada;
    private GameObject cartaSplit;

    List<GameObject> baraja = new List<GameObject>();
    List<int> manoJugador = new List<int>();
    List<int> manoJugadorSplit = new List<int>();
    List<int> manoCasa = new List<int>();
    /// <summary>
    /// A rolling window of the last ten results, 1 for a win and 0 for a loss; ties leave it
    /// unchanged.
    /// </summary>
    List<int> racha = new List<int>();
    
    private int dineroTotal;
    private int dineroApuesta = 0;

    private int iaLimit;
    private bool split;
    private bool iaDificil;

    private void Start()
    {
        /*
        El juego al correr en WebGL se congela mientras alguna línea de código en
        PedirCarta se ejecuta. Hacer que la plataforma web solo se actualice 30
        veces por segundo evita esto.
        */
        Application.targetFrameRate = 30;
        
        //Vuelve no interactuable el botón de comenzar (no hay dinero en la apuesta)
        Btn_inter();

        //Se busca cuáles son las cartas que fueron puestas en la escena
        cartas = GameObject.FindGameObjectsWithTag("carta");
        // Every new scene load starts the player at $500.
        dineroTotal = 500;
        dineroTotalTxt.text = "Tu dinero: $" + dineroTotal.ToString();
        dineroApuestaTxt.text = "Apostar: $" + dineroApuesta.ToString();

        //Se añaden valores a la racha. 0 significa perder, 1 significa ganar
        for(int i=0; i<5; i++)
        {
            racha.Add(0);
        }
        for(int i=0; i<5; i++)
        {
            racha.Add(1);
        }
    }

    /*
    En el panel de apostar vuelve a ser visible, restablece
    algunas variables y configuraciones
    */
    void StartApuesta()
    {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        if(dineroTotal > 0)
        {
            panelApuesta.SetActive(true);
        }
        else
        {
            panelReinicio.SetActive(true);
        }
        Btn_inter();
        
        dineroTotalTxt.text = "Tu dinero: $" + dineroTotal.ToString();
        dineroApuestaTxt.text = "Apostar: $" + dineroApuesta.ToString();

        //Variables para la partida guardan cartas del jugador y de la casa. Se borran las anteriores
        manoJugador.Clear();
        manoCasa.Clear();
        manoJugadorSplit.Clear();
        split = false;
        // Capacity is reset to zero because the 5-card checks read Capacity instead of Count, so
        // leftover capacity from the last hand would end new hands early.
        manoCasa.Capacity = 0;
        manoJugador.Capacity = 0;
        manoJugadorSplit.Capacity = 0;

        //Se regresan todas las cartas a su posición inicial y se ocultan
        foreach(GameObject carta in cartas)
        {
            // Dealt cards are found by position, so all of them are parked at the origin and
            // hidden.
            carta.transform.position = Vector3.zero;
            carta.GetComponent<Carta>().Ocultar();
        }
    }

    /*
    Despues de la elección de apuesta, revisa si es necesario barajar o repartir cartas
    */
    void StartPlay()
    {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        dineroEnJuegoTxt.SetActive(true);
        dineroEnJuegoTxt.GetComponent<Text>().text = "$" + dineroApuesta.ToString() + " en juego";
        // A reshuffle happens only when fewer than 15 cards remain, so dealt cards stay out of
        // play across hands until then.
        if(baraja.Count() < 15)
        {
            StartCoroutine(Barajar());
        }
        else
        {
            StartCoroutine(Reparticion());
        }
    }

    IEnumerator Barajar()
    {
        // The deck is rebuilt from every card, including any still left over from the last deal.
        baraja.Clear();
        for(int i=0; i<cartas.Length; i++)
        {
            baraja.Add(cartas[i]);
        }
        BarajandoTxt.SetActive(true);
        barajarSound.Play();
        yield return new WaitForSeconds(1.0f);
        BarajandoTxt.SetActive(false);
        StartCoroutine(Reparticion());
    }

    //Repartición de cartas en orden para el jugador y la casa. Se detiene en la tercera
    IEnumerator Reparticion()
    {
        // The dealer's first card goes face-down and is kept in cartaVolteada by PedirCarta.
        PedirCarta(manoCasa, 0, PManoC, false);
        cartaSound.Play();
        yield return new WaitForSeconds(0.5f);
        // Mode 1 keeps this card so mode 2 can test the second card for a split.
        PedirCarta(manoJugador, 1, PManoJ, true);
        cartaSound.Play();
        yield return new WaitForSeconds(0.5f);
        PedirCarta(manoCasa, 0, PManoC, true);
        cartaSound.Play();
        yield return new WaitForSeconds(0.5f);
        // Doubling needs enough chips left to match the current bet.
        if(dineroTotal >= dineroApuesta)
        {
            botonDoblar.SetActive(true);
        }
        botonPedir.SetActive(true);
        botonPasar.SetActive(true);
        // The player's second card comes last, so a natural 21 calls Btn_pasar only after the
        // buttons are shown.
        PedirCarta(manoJugador, 2, PManoJ, true);
        cartaSound.Play();
    }

    //Botones en el panel de apuestas
    public void Btn_Suma(int cantidad)
    {
        // A bet never takes the balance below zero; the button does nothing when funds are short.
        if(dineroTotal >= cantidad)
        {
            dineroTotal -= cantidad;
            dineroApuesta += cantidad;
            dineroTotalTxt.text = "Tu dinero: $" + dineroTotal.ToString();
            dineroApuestaTxt.text = "Apostar: $" + dineroApuesta.ToString();
            coinsSound.Play();
            Btn_inter();
        }
    }
    public void Btn_Resta(int cantidad)
    {
        // A chip can only be taken back if at least that much is already in the bet.
        if(dineroApuesta > 0 && cantidad <= dineroApuesta)
        {
            dineroTotal += cantidad;
            dineroApuesta -= cantidad;
            dineroTotalTxt.text = "Tu dinero: $" + dineroTotal.ToString();
            dineroApuestaTxt.text = "Apostar: $" + dineroApuesta.ToString();
            coinsSound.Play();
            Btn_inter();
        }
    }
    /// <summary>
    /// Start stays unclickable while the bet is zero so no hand is dealt without a stake.
    /// </summary>
    private void Btn_inter()
    {
        if(dineroApuesta == 0)
        {
            botonComenzar.GetComponent<CanvasGroup>().interactable = false;
            botonComenzar.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
        else
        {
            botonComenzar.GetComponent<CanvasGroup>().interactable = true;
            botonComenzar.GetComponent<CanvasGroup>().blocksRaycasts = true;        
        }
    }

    //Apostar abre el juego en el panel "play"
    public void Btn_Apostar()
    {
        panelApuesta.SetActive(false);
        StartPlay();
    }

    public void Btn_split()
    {
        botonSplit.SetActive(false);
        botonDoblar.SetActive(false);
        botonPedir.SetActive(false);
        botonPasar.SetActive(false);
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        // The split hand costs a second stake equal to the bet, but dineroApuesta is not raised.
        dineroTotal -= dineroApuesta;
        dineroEnJuegoTxt.GetComponent<Text>().text = "$" + (dineroApuesta * 2).ToString() + " en juego";
        // The second card moves to the split hand; the first stays as the main hand.
        manoJugador.RemoveAt(manoJugador.Count-1);
        manoJugadorSplit.Add(cartaSplit.GetComponent<Carta>().valor);
        cartaSplit.GetComponent<Carta>().CambiarPos(PManoJSplit[manoJugadorSplit.Count-1].position);
        // After splitting two aces, the one left in the main hand goes back to 11, since CambiarAS
        // may have made it 1 when the pair reached 22.
        if(manoJugador[0] == 1)
        {
            manoJugador[0] = 11;
        }
        split = true;
        StartCoroutine(RepartirSplit());
    }
    IEnumerator RepartirSplit()
    {
        yield return new WaitForSeconds(0.5f);
        PedirCarta(manoJugador, 0, PManoJ, true);
        cartaSound.Play();
        yield return new WaitForSeconds(0.5f);
        // Mode 4 adds the second card to the split hand without the stand check, which only runs
        // for mode 0.
        PedirCarta(manoJugadorSplit, 4, PManoJSplit, true);
        cartaSound.Play();
        botonPedir.SetActive(true);
        botonPasar.SetActive(true);
    }

    //Turno de doblar, el jugador con su única ronda ha de decidir si jugar o no
    public void Btn_doblar()
    {
        botonDoblar.SetActive(false);
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        dineroTotal -= dineroApuesta;
        // Example: a $50 bet takes another $50 from the total and puts $100 in play.
        dineroApuesta *= 2;
        dineroEnJuegoTxt.GetComponent<Text>().text = "$" + dineroApuesta.ToString() + " en juego";
        PedirCarta(manoJugador, 0, PManoJ, true);
        // Doubling gives exactly one card and then stands on the main hand, unless that card
        // brought it to 21 or more and PedirCarta already stood.
        if(manoJugador.Sum() < 21)
        {
            Btn_pasar(1);
        }
        cartaSound.Play();
    }

    //Pedir y pasar son las acciones del jugador durante la partida
    public void Btn_pedir(int mano)
    {
        botonSplit.SetActive(false);
        botonDoblar.SetActive(false);
        
        //Se toma la función de pedir carta con el parámetro de la mano
        if(mano == 1)
        {
            PedirCarta(manoJugador, 0, PManoJ, true);
        }
        else
        {
            PedirCarta(manoJugadorSplit, 0, PManoJSplit, true);
        }
        cartaSound.Play();
    }
    public void Btn_pasar(int mano)
    {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

        if(split)
        {
            if(mano == 1)
            {
                // If the split hand already makes 21 there is nothing to play, so the dealer goes
                // straight away.
                if(manoJugadorSplit.Sum() == 21)
                {
                    botonSplit.SetActive(false);
                    botonDoblar.SetActive(false);
                    botonPedir.SetActive(false);
                    botonPasar.SetActive(false);
                    cartaVolteada.GetComponent<Carta>().Cara();
                    StartCoroutine(IAJugando());
                    panelSplit.SetActive(false);
                }
                else
                {
                    panelSplit.SetActive(true);
                    cartaSound.Play();
                }
            }
            if(mano == 2)
            {
                panelSplit.SetActive(false);
            }
        }
        // The dealer plays once the single hand is done or the second split hand has stood.
        if(!split || (split && mano == 2))
        {
            botonSplit.SetActive(false);
            botonDoblar.SetActive(false);
            botonPedir.SetActive(false);
            botonPasar.SetActive(false);
            // Flipping the hole card here means the dealer's whole hand is visible while it draws.
            cartaVolteada.GetComponent<Carta>().Cara();
            StartCoroutine(IAJugando());
        }
    }

    IEnumerator IAJugando()
    {
        // Each dealer draw runs this coroutine again, so a one-second pause comes before every
        // draw.
        yield return new WaitForSeconds(1f);

        //Limite de la ia. Facil y Dificil depende de las ultimas veces que el usuario ha ganado
        if(racha.Sum() >= 7)
        {
            iaDificil = true;
            iaLimit = 18;   //Si el jugador esta ganando es mas atrevida
        }
        else
        {
            iaDificil = false;
            if(racha.Sum() >= 3 && racha.Sum() < 7)
            {
                iaLimit = 18;   //Si las probabilidades estan neutral
            }
            else
            {
                iaLimit = 21;   //Si el jugador esta perdiendo juega mas lento
            }
        }
        
        //Mientras que la mano de la bot sea menor que el limite y no muestre 5 cartas seguira pidiendo carta
        if(manoCasa.Sum() < iaLimit && manoCasa.Capacity < 5)
        {
            //En difícil hay participacion de robar carta, donde saca alguna carta que no se paso de 21
            if(iaDificil && Random.Range(0, 10) >= 0 && manoCasa.Sum() >= 10)
            {
                RobarCarta(manoCasa, PManoC);
            }
            else
            {
                // Mode 3 makes PedirCarta start this coroutine again, which loops until the dealer
                // stops.
                PedirCarta(manoCasa, 3, PManoC, true);
            }
            cartaSound.Play();
        }
        else
        {
            ElegirGanador();
        }
    }

    //Se escoge una carta y se agrega a la mano
    public void PedirCarta(List<int> laLista, int modo, Transform[] PosMano, bool cara)
    {
        //Al azar se toma una de las cartas
        int randNum = Random.Range(0, baraja.Count);
        laLista.Add(baraja[randNum].GetComponent<Carta>().valor);
        // The hand's new size gives the slot, so PosMano needs one slot per card the hand can
        // hold.
        baraja[randNum].GetComponent<Carta>().CambiarPos(PosMano[laLista.Count-1].position);
        //Se vuelve visible para su mano. Si es la casa, queda oculta hasta terminar la mano del jugador
        if(cara) {
            baraja[randNum].GetComponent<Carta>().Cara();
        } else {
            baraja[randNum].GetComponent<Carta>().Reverso();
            cartaVolteada = baraja[randNum];
        }
        
        //Si la función se activa en la reparticion se guarda la primera carta
        if(modo == 1)
        {
            cartaGuardada = baraja[randNum];
        }

        /*
        En el modo 2 se compara la segunda carta del jugador con la guardada
        para permitir el split si son del mismo tipo
        */
        if(modo == 2 && cartaGuardada.GetComponent<Carta>().tipo == baraja[randNum].GetComponent<Carta>().tipo)
        {
            cartaSplit = baraja[randNum];
            if(dineroTotal >= dineroApuesta)
            {
                botonSplit.SetActive(true);
            }
        }

        //Se remueve la carta para evitar que se repita y se revisa que la mano esté debajo de 21
        baraja.Remove(baraja[randNum]);
        // Any hand above 21 tries to downgrade its aces before any bust or stand check.
        if(laLista.Sum() > 21)
        {
            CambiarAS(laLista);
        }

        //Revisión de la petición para evitar repartir más de 5 cartas
        if(laLista == manoJugador)
        {
            // A player hand stands by itself on 21 or more, or once it holds five cards.
            if(laLista.Sum() >= 21 || laLista.Capacity >= 5)
            {
                Btn_pasar(1);
            }
        }
        // Mode 0 here limits the check to cards drawn by Hit, not to the split's initial deal.
        if(laLista == manoJugadorSplit && modo == 0)
        {
            if(laLista.Sum() >= 21 || laLista.Capacity >= 5)
            {
                Btn_pasar(2);
            }
        }
        if(modo == 3)
        {
            StartCoroutine(IAJugando());
        }
    }

    //En difícil hay participacion de robar carta, donde saca alguna carta que no se paso de 21
    private void RobarCarta(List<int> laLista, Transform[] PosMano)
    {
        bool cartaReal = false;
        foreach(GameObject carta in baraja)
        {
            // Only a card that brings the dealer to exactly 21 is taken; 31 counts too because an
            // ace at 11 drops back to 21.
            if(manoCasa.Sum() + carta.GetComponent<Carta>().valor == 21 || manoCasa.Sum() + carta.GetComponent<Carta>().valor == 31)
            {
                laLista.Add(carta.GetComponent<Carta>().valor);
                carta.GetComponent<Carta>().CambiarPos(PosMano[laLista.Count-1].position);
                carta.GetComponent<Carta>().Cara();
                // The loop breaks straight after removing the card, so the changed list is never
                // iterated again.
                baraja.Remove(carta);
                if(laLista.Sum() > 21)
                {
                    CambiarAS(laLista);
                }
                StartCoroutine(IAJugando());
                cartaReal = true;
                break;
            }
        }
        // With no such card left in the deck, the dealer draws at random instead.
        if(!cartaReal)
        {
            PedirCarta(manoCasa, 3, PManoC, true);
        }
    }

    private void CambiarAS(List<int> laLista)
    {
        //El ciclo busca en la mano una carta AS y si está la combierte a 1 para que no se pase de 21
        for(int i=0; i<laLista.Count; i++)
        {
            if(laLista[i] == 11)
            {
                laLista[i] = 1;
                if(laLista.Sum() <= 21)
                {
                    break;
                }
                
            }
        }
    }

    private void ElegirGanador()
    {
        botonPedir.SetActive(false);
        botonPasar.SetActive(false);
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        panelVeredicto.SetActive(true);
        if(split)
        {
            // With a split, each hand is judged against the dealer and paid separately.
            veredictoTxt.text = "¡" + Veredicto("Mano 1", manoJugador.Sum(), manoCasa.Sum()) + ", " +
            Veredicto("mano 2", manoJugadorSplit.Sum(), manoCasa.Sum()) + "!";
        }
        else
        {
            veredictoTxt.text = "¡" + Veredicto("Jugador", manoJugador.Sum(), manoCasa.Sum()) + "!";
        }
        dineroEnJuegoTxt.SetActive(false);
        // The bet is cleared only after both verdicts have paid from it.
        dineroApuesta = 0;
        coinsFinalSound.Play();
    }

    //El veredicto de la partida
    private string Veredicto(string nombre, int totalJ, int totalC)
    {
        // A busted player loses even if the dealer also busts.
        if(totalJ > 21)
        {
            racha.Add(0);
            racha.RemoveAt(0);
            nombre += " pierde";
        }
        else if(totalC > 21)
        {
            // A win pays back the stake plus the same again. Example: a $50 bet adds $100.
            dineroTotal += dineroApuesta * 2;
            racha.Add(1);
            racha.RemoveAt(0);
            nombre += " gana";
        }
        else if(totalJ > totalC)
        {
            dineroTotal += dineroApuesta * 2;
            racha.Add(1);
            racha.RemoveAt(0);
            nombre += " gana";
        }
        else if(totalJ < totalC)
        {
            racha.Add(0);
            racha.RemoveAt(0);
            nombre += " pierde";
        }
        else
        {
            // A tie returns only the stake and leaves the streak unchanged.
            dineroTotal += dineroApuesta;
            nombre = "Empate";
        }
        return nombre;
    }
    public void Click_Sound()
    {
        clickSound.Play();
    }

    //Luego de la partida se puede rejugar o apostar de nuevo
    public void Btn_Rejugar()
    {
        panelVeredicto.SetActive(false);
        StartApuesta();
    }

    //Reinicia el juego desde cero
    public void Btn_Reiniciar()
    {
        // Reloading scene 0 resets the money and streak to their starting values.
        SceneManager.LoadScene(0);
    }

    //Algunos botones sirven para abrir una web link
    public void TwitterBtn()
    {
        Application.OpenURL("https://twitter.com/ExampleDev");
    }
    public void Salir()
    {
        Application.Quit();
    }
}
