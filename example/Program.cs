// The start: does the engine's part. It loads the table, built in code, as scene 0, then takes
// one button press a line from standard input and shows the table after each.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

Motor.Escenas[0] = Mesa.Construir;
SceneManager.LoadScene(0);
Console.WriteLine(Mesa.Mostrar());
string linea;
while(!Motor.Terminado && (linea = Console.ReadLine()) != null)
{
    try
    {
        if(!Mesa.Pulsar(linea))
        {
            Console.WriteLine("No hay tal botón: " + linea);
            continue;
        }
        Motor.Correr();
    }
    catch(Exception error)
    {
        // As the engine does, a script's error is written out and the game goes on.
        Console.WriteLine("Error: " + ((error as TargetInvocationException)?.InnerException ?? error).Message);
    }
    if(!Motor.Terminado)
    {
        Console.WriteLine(Mesa.Mostrar());
    }
}
