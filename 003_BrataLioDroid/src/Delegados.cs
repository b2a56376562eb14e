/*
 * Declares delegate signatures for callbacks. Three pass the sender and EventArgs plus a string
 * value or a Mobil_Miembro, and one passes a toolbar button id.
 */
using System;
using ResourceAPI.Entidades;

namespace BrataLio.Droid
{
    public delegate void ActualizaCalifIndividual(object sender, EventArgs e, string Valor);

    public delegate void BorraCuenta(object sender, EventArgs e, string Valor);

    public delegate void ClickOpcionToolbar(int IDBoton);

    public delegate void IniciaChat(object sender, EventArgs e, Mobil_Miembro Miembro);
}
