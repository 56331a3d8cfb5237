/*
 * xUnit tests that play the table through Mesa.Pulsar, letting Motor.Correr finish each press's
 * coroutines. They check the hand slots, texts, panel and button flags, volumes and cursor. The
 * constructor gives each test a fresh scene and an empty preferences file. Because Motor, Mesa,
 * Cursor and the preferences path are process-wide, tests must not run in parallel. Results are
 * made predictable by rigging: Trucar rewrites every card parked at the origin, so the cards that
 * the next deal or hit brings count the rigged valor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is global.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the example's table as scene 0, with no saved preferences, and presses the
/// buttons that a player presses.
/// </summary>
public class MesaTests
{
    public MesaTests()
    {
        // Deleted before the scene loads so that no preference from an earlier test is read at
        // Start; File.Delete does nothing when the file is missing.
        string archivo = Path.Combine(Path.GetTempPath(), "blackjack-prefs-tests");
        File.Delete(archivo);
        // Set before LoadScene, since the preferences path is read again on each PlayerPrefs call.
        Environment.SetEnvironmentVariable("PLAYERPREFS_ARCHIVO", archivo);
        Motor.Escenas[0] = Mesa.Construir;
        SceneManager.LoadScene(0);
    }

    static void Pulsar(params string[] botones)
    {
        foreach(string boton in botones)
        {
            // The assertion message names the press that matched no handler.
            Assert.True(Mesa.Pulsar(boton), boton);
            // Run after each press so that a deal or the house's play ends before the next button.
            Motor.Correr();
        }
    }

    /// <summary>
    /// The cards parked at the origin: the deck, and those dealt in earlier hands.
    /// </summary>
    static IEnumerable<Carta> Aparcadas()
    {
        // Slots start at x = 1, so a card lying in a slot is never counted as parked.
        return GameObject.FindGameObjectsWithTag("carta").Select(o => o.GetComponent<Carta>())
            .Where(c => c.transform.position.Equals(Vector3.zero));
    }

    /// <summary>
    /// Rigs the deck: every parked card counts valor, with a tipo of its own.
    /// </summary>
    static void Trucar(int valor)
    {
        foreach(Carta carta in Aparcadas())
        {
            carta.valor = valor;
            // The tipo follows the valor: 5 gives '5' and 10 gives ':'. So two cards rigged alike
            // always make a pair.
            carta.tipo = (char)('0' + valor);
        }
    }

    static void Repartir(int apuesta, int valor)
    {
        Trucar(valor);
        // For example, Repartir(50, 5) moves 50 from the money to the bet and deals four cards
        // worth 5.
        Pulsar("Btn_Suma " + apuesta, "Btn_Apostar");
    }

    /// <summary>
    /// Hands that the player loses by going over 21.
    /// </summary>
    static void Perder(int manos)
    {
        for(int i = 0; i < manos; i++)
        {
            // The deal makes 20, and the hit of another 10 makes 30.
            Repartir(10, 10);
            Pulsar("Btn_pedir 1", "Btn_Rejugar");
        }
    }

    static int[] Valores(Transform[] mano)
    {
        return Mesa.Mano(mano).Select(c => c.valor).ToArray();
    }

    /// <summary>
    /// Child 0 is the sound icon and child 1 the silence icon.
    /// </summary>
    static bool Icono(int hijo)
    {
        return Mesa.botonVolumen.transform.GetChild(hijo).GetComponent<Image>().enabled;
    }

    static IEnumerable<float> Volumenes()
    {
        // Every object tagged "Audio" is one of the table's sounds.
        return GameObject.FindGameObjectsWithTag("Audio").Select(o => o.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void EmpiezaConQuinientosSinApuestaYSinPoderComenzar()
    {
        Assert.Equal("Tu dinero: $500", Mesa.dineroTotalTxt.text);
        Assert.Equal("Apostar: $0", Mesa.dineroApuestaTxt.text);
        Assert.False(Mesa.botonComenzar.GetComponent<CanvasGroup>().interactable);
    }

    [Fact]
    public void LasFichasVanALaApuestaYVuelvenSinPasarDeLoQueHay()
    {
        Pulsar("Btn_Suma 50");
        Assert.Equal("Tu dinero: $450", Mesa.dineroTotalTxt.text);
        Assert.Equal("Apostar: $50", Mesa.dineroApuestaTxt.text);
        Assert.True(Mesa.botonComenzar.GetComponent<CanvasGroup>().interactable);
        // Resta 10 leaves 40 bet and 460 kept. Then Suma 500 with only 460 kept, and Resta 100
        // with only 40 bet, change nothing.
        Pulsar("Btn_Resta 10", "Btn_Suma 500", "Btn_Resta 100");
        Assert.Equal("Tu dinero: $460", Mesa.dineroTotalTxt.text);
        Assert.Equal("Apostar: $40", Mesa.dineroApuestaTxt.text);
        Pulsar("Btn_Resta 40");
        // A bet of 0 makes Comenzar unpressable again.
        Assert.False(Mesa.botonComenzar.GetComponent<CanvasGroup>().interactable);
    }

    [Fact]
    public void ApostarBarajaYReparteConLaPrimeraCartaDeLaCasaBocaAbajo()
    {
        Trucar(5);
        Pulsar("Btn_Suma 50");
        // Pressed without Correr so the shuffle text can be seen before the deal ends.
        Assert.True(Mesa.Pulsar("Btn_Apostar"));
        Assert.False(Mesa.panelApuesta.activeSelf);
        Assert.True(Mesa.BarajandoTxt.activeSelf);
        Motor.Correr();
        Assert.False(Mesa.BarajandoTxt.activeSelf);
        List<Carta> casa = Mesa.Mano(Mesa.PManoC);
        Assert.Equal(2, casa.Count);
        Assert.True(casa[0].spriteReverso.activeSelf && !casa[0].spriteCara.activeSelf);
        Assert.True(casa[1].spriteCara.activeSelf);
        Assert.Equal(2, Mesa.Mano(Mesa.PManoJ).Count(c => c.spriteCara.activeSelf));
        Assert.True(Mesa.botonPedir.activeSelf && Mesa.botonPasar.activeSelf && Mesa.botonDoblar.activeSelf);
        Assert.True(Mesa.dineroEnJuegoTxt.activeSelf);
        Assert.Equal("$50 en juego", Mesa.dineroEnJuegoTxt.GetComponent<Text>().text);
    }

    [Fact]
    public void PedirPoneCadaCartaEnLaCasillaSiguienteYConCincoSePlanta()
    {
        // The player starts on 4, and hits of 3 make 7, 10 and 13. The fifth card ends the turn
        // even though 13 is under 21.
        Repartir(50, 2);
        Trucar(3);
        Pulsar("Btn_pedir 1");
        Assert.Equal(new[] { 2, 2, 3 }, Valores(Mesa.PManoJ));
        Assert.True(Mesa.botonPedir.activeSelf);
        Pulsar("Btn_pedir 1", "Btn_pedir 1");
        Assert.Equal(new[] { 2, 2, 3, 3, 3 }, Valores(Mesa.PManoJ));
        Assert.False(Mesa.botonPedir.activeSelf);
        Assert.True(Mesa.panelVeredicto.activeSelf);
    }

    [Fact]
    public void UnaManoPasadaBajaUnAsYCon21SePlanta()
    {
        // Two 11s make 22, which counts as 12, and a 9 makes 21, ending the turn. The house, dealt
        // the same, ties.
        Repartir(50, 11);
        Assert.True(Mesa.botonPedir.activeSelf);
        Trucar(9);
        Pulsar("Btn_pedir 1");
        Assert.True(Mesa.panelVeredicto.activeSelf);
        Assert.Equal("¡Empate!", Mesa.veredictoTxt.text);
    }

    [Fact]
    public void PasarVolteaLaCartaDeLaCasaQuePideHastaSuLimiteYGanarPagaElDoble()
    {
        // The player has 5 + 5 + 10 = 20 and the house 5 + 5 + 4 + 4 = 18, where it stands. A win
        // returns twice the 50, so 450 + 100 = 550.
        Repartir(50, 5);
        Trucar(10);
        Pulsar("Btn_pedir 1");
        Trucar(4);
        Pulsar("Btn_pasar 1");
        Assert.Equal(new[] { 5, 5, 4, 4 }, Valores(Mesa.PManoC));
        Assert.True(Mesa.Mano(Mesa.PManoC)[0].spriteCara.activeSelf);
        Assert.Equal("¡Jugador gana!", Mesa.veredictoTxt.text);
        Pulsar("Btn_Rejugar");
        Assert.Equal("Tu dinero: $550", Mesa.dineroTotalTxt.text);
    }

    [Fact]
    public void PasarseDe21PierdeAunqueLaCasaSePase()
    {
        // The player busts on 22, yet the house still draws to 22, and the 50 is lost.
        Repartir(50, 6);
        Trucar(10);
        Pulsar("Btn_pedir 1");
        Assert.Equal(22, Valores(Mesa.PManoC).Sum());
        Assert.Equal("¡Jugador pierde!", Mesa.veredictoTxt.text);
        Pulsar("Btn_Rejugar");
        Assert.Equal("Tu dinero: $450", Mesa.dineroTotalTxt.text);
    }

    [Fact]
    public void DoblarPoneOtraApuestaDaUnaCartaYSePlanta()
    {
        // The player doubles onto 5 + 5 + 10 = 20, and the house reaches 5 + 5 + 10 = 20.
        Repartir(50, 5);
        Trucar(10);
        Assert.True(Mesa.Pulsar("Btn_doblar"));
        Assert.Equal("$100 en juego", Mesa.dineroEnJuegoTxt.GetComponent<Text>().text);
        Motor.Correr();
        Assert.Equal(new[] { 5, 5, 10 }, Valores(Mesa.PManoJ));
        // A tie gives the doubled stake back.
        Assert.Equal("¡Empate!", Mesa.veredictoTxt.text);
        Pulsar("Btn_Rejugar");
        Assert.Equal("Tu dinero: $500", Mesa.dineroTotalTxt.text);
        // A double that goes over 21 is one loss: after seven the dealer still stands on 18.
        Perder(6);
        // 12 plus the doubled-down 10 is 22, which makes the seventh loss.
        Repartir(10, 6);
        Trucar(10);
        Pulsar("Btn_doblar", "Btn_Rejugar");
        Repartir(10, 9);
        Pulsar("Btn_pasar 1");
        Assert.Equal(new[] { 9, 9 }, Valores(Mesa.PManoC));
    }

    [Fact]
    public void SplitJuegaDosManosYPagaCadaUna()
    {
        // Two 8s are a pair, so Split is offered, and splitting puts a second 50 in play.
        Repartir(50, 8);
        Assert.True(Mesa.botonSplit.activeSelf);
        Pulsar("Btn_split");
        Assert.Equal("$100 en juego", Mesa.dineroEnJuegoTxt.GetComponent<Text>().text);
        Assert.Equal(new[] { 8, 8 }, Valores(Mesa.PManoJ));
        Assert.Equal(new[] { 8, 8 }, Valores(Mesa.PManoJSplit));
        // Hand 1 stands on 16, and play moves to hand 2 through the split panel.
        Pulsar("Btn_pasar 1");
        Assert.True(Mesa.panelSplit.activeSelf);
        Trucar(2);
        Pulsar("Btn_pedir 2");
        Assert.Equal(new[] { 8, 8, 2 }, Valores(Mesa.PManoJSplit));
        Trucar(10);
        // Hand 2 stands on 18, and the house draws a 10 to its 16 and busts. Each hand wins 100,
        // so 400 + 200 = 600.
        Pulsar("Btn_pasar 2");
        Assert.False(Mesa.panelSplit.activeSelf);
        Assert.Equal("¡Mano 1 gana, mano 2 gana!", Mesa.veredictoTxt.text);
        Pulsar("Btn_Rejugar");
        Assert.Equal("Tu dinero: $600", Mesa.dineroTotalTxt.text);
    }

    [Fact]
    public void RejugarLimpiaLaMesaYBarajaSoloConMenosDe15Cartas()
    {
        // Four cards a hand: after ten hands 12 are left.
        for(int mano = 1; mano <= 11; mano++)
        {
            // Every hand deals 10s, so both sides stand on 20 and tie, using four cards a hand.
            Trucar(10);
            Pulsar("Btn_Suma 10");
            Assert.True(Mesa.Pulsar("Btn_Apostar"));
            // Shuffling shows only on the first deal and on the eleventh, the first with fewer
            // than 15 cards left.
            Assert.Equal(mano == 1 || mano == 11, Mesa.BarajandoTxt.activeSelf);
            Motor.Correr();
            Pulsar("Btn_pasar 1", "Btn_Rejugar");
            Assert.True(Mesa.panelApuesta.activeSelf);
            Assert.False(Mesa.panelVeredicto.activeSelf);
            // Rejugar leaves no card in the player's or the house's slots.
            Assert.Empty(Mesa.Mano(Mesa.PManoJ).Concat(Mesa.Mano(Mesa.PManoC)));
        }
    }

    [Fact]
    public void SinDineroRejugarMuestraElPanelDeReinicio()
    {
        // The whole 500 is bet and lost on 30, leaving 0.
        Repartir(500, 10);
        Pulsar("Btn_pedir 1", "Btn_Rejugar");
        Assert.True(Mesa.panelReinicio.activeSelf);
        Assert.False(Mesa.panelApuesta.activeSelf);
    }

    [Fact]
    public void ReiniciarVuelveAQuinientosConUnaRachaNueva()
    {
        // Eight losses of 10 leave 420. After Reiniciar the money is back to 500, and the house
        // again stands on 9 + 9 = 18.
        Perder(8);
        Pulsar("Btn_Reiniciar");
        Assert.Equal("Tu dinero: $500", Mesa.dineroTotalTxt.text);
        Repartir(10, 9);
        Pulsar("Btn_pasar 1");
        Assert.Equal(new[] { 9, 9 }, Valores(Mesa.PManoC));
    }

    [Fact]
    public void ElSonidoEmpiezaEncendidoSeApagaYSeRecuerdaAlCargar()
    {
        // Every sound starts at volume 0.4, with the sound icon on.
        Assert.All(Volumenes(), v => Assert.Equal(0.4f, v));
        Assert.True(Icono(0) && !Icono(1));
        Pulsar("VolumenSwitch");
        Assert.All(Volumenes(), v => Assert.Equal(0f, v));
        Assert.True(Icono(1) && !Icono(0));
        // After Btn_Reiniciar the sounds stay at 0 and the silence icon stays on.
        Pulsar("Btn_Reiniciar");
        Assert.All(Volumenes(), v => Assert.Equal(0f, v));
        Assert.True(Icono(1) && !Icono(0));
        Pulsar("VolumenSwitch");
        Assert.All(Volumenes(), v => Assert.Equal(0.4f, v));
        Assert.True(Icono(0) && !Icono(1));
    }

    [Fact]
    public void ElCursorPropioSaleConCursorExitYConLosBotones()
    {
        Pulsar("CursorEnter");
        // The custom cursor is the very texture that the table built.
        Assert.Same(Mesa.cursorTexture, Cursor.actual);
        Pulsar("CursorExit");
        Assert.Null(Cursor.actual);
        // Pressing Btn_Suma and Btn_Apostar after CursorEnter also brings back the system cursor.
        Pulsar("CursorEnter", "Btn_Suma 10", "Btn_Apostar");
        Assert.Null(Cursor.actual);
    }

    // The rules that the jobs rest on.

    [Fact]
    public void LaCasaSePlantaEn18YTrasUnaRachaPerdedoraPideHasta21()
    {
        // With 9 + 9 against 9 + 9, the house stands on 18 and ties.
        Repartir(10, 9);
        Pulsar("Btn_pasar 1", "Btn_Rejugar");
        Assert.Equal("¡Empate!", Mesa.veredictoTxt.text);
        // After eight losses the house draws on 18, here a 9 to 27, and busts.
        Perder(8);
        Repartir(10, 9);
        Pulsar("Btn_pasar 1");
        Assert.Equal(new[] { 9, 9, 9 }, Valores(Mesa.PManoC));
        Assert.Equal("¡Jugador gana!", Mesa.veredictoTxt.text);
    }

    [Fact]
    public void TrasUnaRachaGanadoraLaCasaTomaLaCartaQueLeDa21()
    {
        HashSet<Carta> repartidas = new HashSet<Carta>();
        for(int i = 0; i < 2; i++)
        {
            // Each round the player stands on 5 + 5 + 10 = 20, and the house loses on 10 + 9 = 19.
            Repartir(10, 5);
            Trucar(10);
            Pulsar("Btn_pedir 1");
            Trucar(9);
            Pulsar("Btn_pasar 1");
            Assert.Equal("¡Jugador gana!", Mesa.veredictoTxt.text);
            repartidas.UnionWith(Mesa.Mano(Mesa.PManoJ).Concat(Mesa.Mano(Mesa.PManoC)));
            Pulsar("Btn_Rejugar");
        }
        Repartir(10, 6);
        Trucar(10);
        // Rigs to 9 one parked card that was not dealt before, so only one card left to draw
        // counts 9 and the rest count 10.
        Aparcadas().First(c => !repartidas.Contains(c)).valor = 9;
        Pulsar("Btn_pasar 1");
        // The house, on 12, takes the 9 for 21 rather than a 10.
        Assert.Equal(new[] { 6, 6, 9 }, Valores(Mesa.PManoC));
    }

    [Fact]
    public void UnSplitDeAsesDevuelveElAsA11()
    {
        // The deal counts the two 11s as 12. After the split, each hand holds one ace counted 11
        // and draws a 10 for 21.
        Repartir(50, 11);
        Trucar(10);
        Pulsar("Btn_split");
        // Hand 1 makes 21 and stands by itself, so hand 2 is played from the split panel.
        Assert.True(Mesa.panelSplit.activeSelf);
        Pulsar("Btn_pasar 2");
        Assert.Equal("¡Mano 1 gana, mano 2 gana!", Mesa.veredictoTxt.text);
    }

    [Fact]
    public void UnaManoSplitCon21HaceJugarALaCasaEnseguida()
    {
        // A pair of 10s, whose rigged tipo is ':'.
        Repartir(50, 10);
        // The pair's second card, of the same tipo, counts 11.
        Mesa.Mano(Mesa.PManoJ)[1].valor = 11;
        // Hand 1 stands on 20, and hand 2 draws a 10 to its 11 for 21. So the split panel is
        // skipped and the house turns its card at once.
        Pulsar("Btn_split", "Btn_pasar 1");
        Assert.False(Mesa.panelSplit.activeSelf);
        Assert.True(Mesa.Mano(Mesa.PManoC)[0].spriteCara.activeSelf);
        // The house's 10 + 10 = 20 ties hand 1, and hand 2's 21 wins.
        Assert.Equal("¡Empate, mano 2 gana!", Mesa.veredictoTxt.text);
    }
}
