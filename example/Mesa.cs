// Does the engine's part for the table: builds in code the scene that Unity would load from a
// scene file, presses the buttons that a player names and shows the table as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds a blackjack table as a scene in code, lets a text driver press its buttons, and reads the
/// table back. Construir creates the cards, three rows of slots, the panels, buttons, texts and
/// audio objects, and stores each in the public static field of the same name. Only then does it
/// add the three behaviours and copy those statics into their [SerializeField] fields. Pulsar turns
/// a typed line into a call on one of those behaviours, and Mostrar reads active flags, texts and
/// card positions into a text view. Both read what Construir set, so the scene must be loaded
/// first.
/// </summary>
public static class Mesa
{
    // The scene's objects, named as the [SerializeField] fields that they are set to.
    public static GameObject panelApuesta, panelSplit, panelVeredicto, panelReinicio;
    public static GameObject botonSplit, botonDoblar, botonPedir, botonPasar, botonComenzar;
    public static AudioSource cartaSound, barajarSound, coinsSound, coinsFinalSound, clickSound;
    public static GameObject BarajandoTxt, dineroEnJuegoTxt, botonVolumen;
    public static Text dineroTotalTxt, dineroApuestaTxt, veredictoTxt;
    /// <summary>
    /// Each row has five slots, and a card belongs to a hand only while its position equals one of
    /// these slots' positions.
    /// </summary>
    public static Transform[] PManoJ, PManoJSplit, PManoC;
    public static Texture2D cursorTexture;
    /// <summary>
    /// Kept so Pulsar can search them for handlers; each load of the scene replaces them.
    /// </summary>
    static GameManager juego;
    static PrefManager preferencias;
    static CursorController cursor;

    /// <summary>
    /// Builds scene 0, the table; the host registers it with the engine.
    /// </summary>
    public static void Construir()
    {
        // i / 4 picks the tipo, so each of the 13 tipos gets four of the 52 cards.
        string tipos = "23456789TJQKA";
        for(int i = 0; i < 52; i++)
        {
            GameObject objeto = new GameObject("Carta");
            // The tag is how Mano finds cards. A card's position stays at the origin, which no
            // slot uses because slots start at x = 1.
            objeto.tag = "carta";
            Carta carta = objeto.AddComponent<Carta>();
            carta.tipo = tipos[i / 4];
            // Aces count 11 and the others count their rank capped at 10. For example, i = 0 gives
            // '2' and 2, and i = 36 gives 'J' and min(11, 10) = 10.
            carta.valor = carta.tipo == 'A' ? 11 : Math.Min(i / 4 + 2, 10);
            // Both faces start inactive, and Mostrar treats a card as face up only when spriteCara
            // is active.
            carta.spriteCara = Hijo(objeto, "Cara", false);
            carta.spriteReverso = Hijo(objeto, "Reverso", false);
        }
        // The player row is at y = -2, the split row at -4 and the house row at 2, each at x = 1
        // to 5.
        PManoJ = Casillas(-2f);
        PManoJSplit = Casillas(-4f);
        PManoC = Casillas(2f);

        // Only the betting panel and Comenzar start shown; the game's handlers switch the rest.
        panelApuesta = Objeto("apuesta", true);
        panelSplit = Objeto("split", false);
        panelVeredicto = Objeto("veredicto", false);
        panelReinicio = Objeto("reinicio", false);
        botonComenzar = Objeto("Comenzar", true);
        // Mostrar reads this CanvasGroup's interactable flag to tell whether Comenzar can be
        // pressed.
        botonComenzar.AddComponent<CanvasGroup>();
        botonSplit = Objeto("Split", false);
        botonDoblar = Objeto("Doblar", false);
        botonPedir = Objeto("Pedir", false);
        botonPasar = Objeto("Pasar", false);

        BarajandoTxt = Objeto("Barajando", false);
        dineroEnJuegoTxt = Objeto("En juego", false);
        // Kept as a GameObject so its active flag can be read, with its Text reached through
        // GetComponent.
        dineroEnJuegoTxt.AddComponent<Text>();
        dineroTotalTxt = Objeto("Dinero", true).AddComponent<Text>();
        dineroApuestaTxt = Objeto("Apuesta", true).AddComponent<Text>();
        veredictoTxt = Objeto("Veredicto", true).AddComponent<Text>();

        // Every Sonido object is tagged "Audio", so the volumes of all sounds can be read back
        // through that tag.
        cartaSound = Sonido();
        barajarSound = Sonido();
        coinsSound = Sonido();
        coinsFinalSound = Sonido();
        clickSound = Sonido();
        // Child 0 is the sound-on icon and child 1 the sound-off icon, both disabled.
        botonVolumen = Objeto("Volumen", true);
        // The order of these two calls fixes the child indexes that Mostrar reads with GetChild.
        Hijo(botonVolumen, "Sonido", true).AddComponent<Image>().enabled = false;
        Hijo(botonVolumen, "Silencio", true).AddComponent<Image>().enabled = false;
        // Mostrar compares Cursor.actual with this exact instance to tell the custom cursor from
        // the system one.
        cursorTexture = new Texture2D(32, 32);

        // These come last because Enlazar reads every static set above, and Motor.Cargar calls
        // Start only after Construir returns. Each [SerializeField] field of the three behaviours
        // needs a public static namesake here; otherwise GetField returns null and the call
        // throws.
        juego = Enlazar(Objeto("GameManager", true).AddComponent<GameManager>());
        preferencias = Enlazar(Objeto("PrefManager", true).AddComponent<PrefManager>());
        cursor = Enlazar(Objeto("CursorController", true).AddComponent<CursorController>());
    }

    /// <summary>
    /// A new GameObject joins the loaded scene's objects as it is made, and activo sets only its
    /// own flag.
    /// </summary>
    static GameObject Objeto(string nombre, bool activo)
    {
        GameObject objeto = new GameObject(nombre);
        objeto.SetActive(activo);
        return objeto;
    }

    /// <summary>
    /// Parenting only records the child in the parent's list; the child keeps its own position and
    /// active flag.
    /// </summary>
    static GameObject Hijo(GameObject padre, string nombre, bool activo)
    {
        GameObject hijo = Objeto(nombre, activo);
        hijo.transform.SetParent(padre.transform);
        return hijo;
    }

    static Transform[] Casillas(float y)
    {
        Transform[] casillas = new Transform[5];
        for(int x = 0; x < 5; x++)
        {
            casillas[x] = Objeto("Casilla", true).transform;
            casillas[x].position = new Vector3(x + 1, y, 0f);
        }
        return casillas;
    }

    static AudioSource Sonido()
    {
        GameObject objeto = Objeto("Audio", true);
        objeto.tag = "Audio";
        return objeto.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Sets the behaviour's [SerializeField] fields by name, as the engine does from a scene.
    /// </summary>
    static T Enlazar<T>(T comportamiento) where T : MonoBehaviour
    {
        // Only non-public instance fields are checked, so public fields of the behaviour are never
        // set here.
        foreach(FieldInfo campo in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            if(campo.IsDefined(typeof(SerializeField)))
            {
                // Each field gets the very object held by Mesa's static, so the behaviour and Mesa
                // share the same panels, texts and sounds.
                campo.SetValue(comportamiento, typeof(Mesa).GetField(campo.Name).GetValue(null));
            }
        }
        return comportamiento;
    }

    /// <summary>
    /// Calls a button's handler, written as the scene's buttons call it: its name and, where it
    /// takes one, its int argument. False where no behaviour of the scene has it.
    /// </summary>
    public static bool Pulsar(string linea)
    {
        // "Btn_Suma 50" gives ["Btn_Suma", "50"], while a blank line gives no parts and matches
        // nothing.
        string[] partes = linea.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int numero = 0;
        // A number counts only as the second of exactly two parts, so "Btn_Suma x" or a three-part
        // line never reaches an int handler.
        bool conNumero = partes.Length == 2 && int.TryParse(partes[1], out numero);
        // The behaviours are searched in this order, and the first one with a matching method
        // wins.
        foreach(MonoBehaviour comportamiento in new MonoBehaviour[] { juego, preferencias, cursor })
        {
            // DeclaredOnly keeps inherited members such as StartCoroutine from being pressed.
            // GetMethod throws if the name is overloaded.
            MethodInfo metodo = partes.Length == 0 ? null : comportamiento.GetType().GetMethod(partes[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            ParameterInfo[] parametros = metodo?.GetParameters();
            // A bare name needs a method with no parameters, and a name with a number needs one
            // with a single int parameter. So "Btn_Suma" alone against Btn_Suma(int) falls through
            // to false.
            if(metodo != null && (partes.Length == 1 && parametros.Length == 0 || conNumero && parametros.Length == 1 && parametros[0].ParameterType == typeof(int)))
            {
                // Coroutines the handler starts run only to their first yield here, so the caller
                // runs Motor.Correr after a press. An exception from the handler comes out wrapped
                // in TargetInvocationException.
                metodo.Invoke(comportamiento, conNumero ? new object[] { numero } : null);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The cards shown in a hand's slots, in slot order.
    /// </summary>
    public static List<Carta> Mano(Transform[] casillas)
    {
        // Only active objects tagged "carta" are searched.
        Carta[] cartas = GameObject.FindGameObjectsWithTag("carta").Select(o => o.GetComponent<Carta>()).ToArray();
        // Each slot takes the first card whose position equals it exactly, and empty slots are
        // dropped. For example, cards in slots 1 and 3 give a list of two, in that order.
        return casillas.Select(c => cartas.FirstOrDefault(carta => carta.transform.position.Equals(c.position)))
            .Where(carta => carta != null).ToList();
    }

    /// <summary>
    /// The table as the screen shows it.
    /// </summary>
    public static string Mostrar()
    {
        string textos = dineroTotalTxt.text + "   " + dineroApuestaTxt.text;
        if(dineroEnJuegoTxt.activeSelf)
        {
            textos += "   " + dineroEnJuegoTxt.GetComponent<Text>().text;
        }
        if(BarajandoTxt.activeSelf)
        {
            textos += "   Barajando";
        }
        if(panelVeredicto.activeSelf)
        {
            textos += "   " + veredictoTxt.text;
        }
        // The Comenzar state is shown only while the betting panel is, after the panel names.
        string comenzar = botonComenzar.GetComponent<CanvasGroup>().interactable ? " (Comenzar)" : " (Comenzar no se puede pulsar)";
        // The Volumen part shows "sonido", "silencio", both run together or nothing, from the two
        // icons' enabled flags.
        return "--------\n" + textos +
            "\nCasa:    " + Cartas(PManoC) +
            "\nJugador: " + Cartas(PManoJ) +
            "\nSplit:   " + Cartas(PManoJSplit) +
            "\nPaneles: " + Mostrados(panelApuesta, panelSplit, panelVeredicto, panelReinicio) +
            (panelApuesta.activeSelf ? comenzar : "") +
            "\nBotones: " + Mostrados(botonSplit, botonDoblar, botonPedir, botonPasar) +
            "\nVolumen: " + (botonVolumen.transform.GetChild(0).GetComponent<Image>().enabled ? "sonido" : "") +
            (botonVolumen.transform.GetChild(1).GetComponent<Image>().enabled ? "silencio" : "") +
            "   Cursor: " + (Cursor.actual == cursorTexture ? "propio" : "del sistema");
    }

    static string Cartas(Transform[] casillas)
    {
        // A face-up card shows tipo:valor, such as "T:10"; any other card shows [reverso].
        return string.Join(" ", Mano(casillas).Select(c => c.spriteCara.activeSelf ? c.tipo + ":" + c.valor : "[reverso]"));
    }

    static string Mostrados(params GameObject[] objetos)
    {
        // Gives the names of the active objects, in the order passed.
        return string.Join(" ", objetos.Where(o => o.activeSelf).Select(o => o.name));
    }
}
