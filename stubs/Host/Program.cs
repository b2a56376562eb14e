// Anfitrión (stubs/Host): el programa. Arranca la app (Sesion.Iniciar) y lee órdenes de la entrada
// estándar, una por línea; tras cada una escribe la pantalla. Con la entrada redirigida repite la
// orden ("> ...") para que la transcripción se lea. Las líneas vacías y las que empiezan por # se saltan.
using System;
using Stubs.Host;

var sesion = new Sesion();
Console.WriteLine(Sesion.Ayuda);
Console.Write(sesion.Iniciar());
string linea;
while (!sesion.Terminada && (linea = Console.ReadLine()) != null)
{
    if (string.IsNullOrWhiteSpace(linea) || linea.TrimStart().StartsWith("#")) continue;
    if (Console.IsInputRedirected) Console.WriteLine("> " + linea);
    Console.Write(sesion.Ejecutar(linea));
}
Environment.Exit(0);
