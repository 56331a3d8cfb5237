// Stand-in for the Unity engine, not the engine itself: its loop, which is no Unity API. It loads
// a scene from the code that the host registered for its number, calls Start on the scene's
// behaviours and runs frames of game time, without sleeping, while a coroutine waits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Motor
    {
        /// <summary>
        /// The code that builds each scene, by its number; the host registers it.
        /// </summary>
        public static Dictionary<int, Action> Escenas = new Dictionary<int, Action>();
        internal static List<GameObject> Objetos = new List<GameObject>();
        static double tiempo;
        /// <summary>
        /// Set by Application.Quit: the host's loop ends.
        /// </summary>
        public static bool Terminado;
        static List<Rutina> rutinas = new List<Rutina>();

        class Rutina
        {
            public IEnumerator pasos;
            public double despertar;
        }

        /// <summary>
        /// Drops every object of the loaded scene with its coroutines, builds the scene and calls
        /// Start on its behaviours, private as it is in the scripts.
        /// </summary>
        public static void Cargar(int escena)
        {
            Objetos.Clear();
            rutinas.Clear();
            Escenas[escena]();
            foreach(MonoBehaviour comportamiento in Objetos.SelectMany(o => o.componentes).OfType<MonoBehaviour>().ToList())
            {
                MethodInfo start = comportamiento.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                start?.Invoke(comportamiento, null);
            }
        }

        /// <summary>
        /// Runs a coroutine at once up to its first yield.
        /// </summary>
        internal static void Iniciar(IEnumerator pasos)
        {
            Avanzar(new Rutina { pasos = pasos });
        }

        static void Avanzar(Rutina rutina)
        {
            if(rutina.pasos.MoveNext())
            {
                WaitForSeconds espera = rutina.pasos.Current as WaitForSeconds;
                rutina.despertar = tiempo + (espera == null ? 0 : espera.segundos);
                rutinas.Add(rutina);
            }
        }

        /// <summary>
        /// Runs frames, each 1/targetFrameRate s of game time, until no coroutine is waiting.
        /// </summary>
        public static void Correr()
        {
            while(rutinas.Count > 0)
            {
                tiempo += 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                foreach(Rutina rutina in rutinas.Where(r => r.despertar <= tiempo + 1e-9).ToList())
                {
                    rutinas.Remove(rutina);
                    Avanzar(rutina);
                }
            }
        }
    }
}
