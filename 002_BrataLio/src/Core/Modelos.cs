/*
 * Holds plain data carriers and process-wide shared state for a Xamarin.Forms app.
 * RecipienteGenerico<T> turns a ResponseGenerico<T> from the resource API into one success flag, a
 * message and a payload, so a caller can test a single boolean before using the data. CuentaItem,
 * GeneralItem, MiAlumno and AlumnoVPT are property bags. They are filled either by their
 * constructors or, where a parameterless constructor exists, by setting properties one at a time.
 * VariablesGlobales is a static class: its members exist once per process, keep their values until
 * something overwrites them, and are read and written from anywhere that can see them.
 */
using System.Collections.Generic;
using ResourceAPI.Entidades;
using Xamarin.Forms;
using System;
using BrataLio.UI;

namespace BrataLio.Core
{
    /// <summary>
    /// Wraps an API result as a flag, a message and a payload. The parameterless constructor leaves
    /// SinError false, Mensaje null and Data at default(T), so an instance built that way reads as
    /// a failure until its properties are set.
    /// </summary>
    public class RecipienteGenerico<T>
    {
        /// <summary>
        /// True only when the instance was built from a non-null response whose StatusCode equals
        /// exactly 200. For example, a response with StatusCode 201 or 204 gives false, even though
        /// its Message and Data are still copied.
        /// </summary>
        public bool SinError { get; set; }
        public string Mensaje { get; set; }
        /// <summary>
        /// Stays default(T) when built from a null response, which is null for reference types and
        /// 0 for numeric types, so reading it without checking SinError can yield an empty value.
        /// </summary>
        public T Data { get; set; }
        public RecipienteGenerico()
        {
        }
        /// <summary>
        /// Does not throw on a null argument. The null case falls to the else branch and reports
        /// failure with a fixed message, so a caller always gets an object back.
        /// </summary>
        public RecipienteGenerico(ResponseGenerico<T> Response)
        {
            if (Response != null)
            {
                this.SinError = Response.StatusCode == 200;
                // Message and Data are copied whatever the status is, so when SinError is false
                // Data may still hold whatever the response carried.
                this.Mensaje = Response.Message;
                this.Data = Response.Data;
            }
            else
            {
                this.SinError = false;
                // Data is not assigned on this path, so it keeps default(T). Only SinError and
                // Mensaje tell the caller that nothing came back.
                this.Mensaje = "Response nulo";
            }
        }
    }
    /// <summary>
    /// Four independent string properties with no validation. The empty constructor allows them to
    /// be set one by one, for example during deserialization.
    /// </summary>
    public class CuentaItem
    {
        public string Cuenta { get; set; }
        public string Nombre { get; set; }
        public string Colegio { get; set; }
        public string IDPersona { get; set; }
        public CuentaItem()
        {
        }
        /// <summary>
        /// The parameter order is account, name, school, person, which is not the order of the
        /// assignments below. A positional call must follow the parameter list: new
        /// CuentaItem("A","B","C","D") gives Cuenta "A", Nombre "B", Colegio "C" and IDPersona "D".
        /// </summary>
        public CuentaItem(string laCuenta, string elNombre, string elColegio, string laPersona)
        {
            Nombre = elNombre;
            Colegio = elColegio;
            Cuenta = laCuenta;
            IDPersona = laPersona;
        }
    }

    /// <summary>
    /// A generic row of numbered slots: 56 string properties, two bool properties (bTexto7 and
    /// Texto16) and 12 int properties. Each constructor fills only a leading run of Texto slots;
    /// any slot it does not receive stays null, false or 0.
    /// </summary>
    public class GeneralItem
    {
        public string Texto1 { get; set; }
        public string Texto2 { get; set; }
        public string Texto3 { get; set; }
        public string Texto4 { get; set; }
        public string Texto5 { get; set; }
        public string Texto6 { get; set; }
        public string Texto7 { get; set; }
        /// <summary>
        /// A separate bool slot that is set only by the seven-argument overload whose last
        /// parameter is a bool. That overload leaves the string Texto7 null.
        /// </summary>
        public bool bTexto7 { get; set; }
        public string Texto8 { get; set; }
        public string Texto9 { get; set; }
        public string Texto10 { get; set; }
        public string Texto11 { get; set; }
        public string Texto12 { get; set; }
        public string Texto13 { get; set; }
        public string Texto14 { get; set; }
        public string Texto15 { get; set; }
        /// <summary>
        /// Despite the Texto prefix this slot is a bool. In every overload with sixteen or more
        /// parameters, the sixteenth parameter is a bool that lands here.
        /// </summary>
        public bool Texto16 { get; set; }
        public string Texto17 { get; set; }
        public string Texto18 { get; set; }
        public string Texto19 { get; set; }
        public string Texto20 { get; set; }
        public string Texto21 { get; set; }
        public string Texto22 { get; set; }
        public string Texto23 { get; set; }
        public string Texto24 { get; set; }
        public string Texto25 { get; set; }
        public string Texto26 { get; set; }
        public string Texto27 { get; set; }
        public string Texto28 { get; set; }
        public string Texto29 { get; set; }
        public string Texto30 { get; set; }
        public string Texto31 { get; set; }
        public string Texto32 { get; set; }
        public string Texto33 { get; set; }
        public string Texto34 { get; set; }
        public string Texto35 { get; set; }
        public string Texto36 { get; set; }
        public string Texto37 { get; set; }
        public string Texto38 { get; set; }
        public string Texto39 { get; set; }
        public string Texto40 { get; set; }
        public string Texto41 { get; set; }
        public string Texto42 { get; set; }
        public string Texto43 { get; set; }
        public string Texto44 { get; set; }
        public string Texto45 { get; set; }
        public string Texto46 { get; set; }
        public string Texto47 { get; set; }
        public string Texto48 { get; set; }
        public string Texto49 { get; set; }
        public string Texto50 { get; set; }
        public string Texto51 { get; set; }
        public string Texto52 { get; set; }
        public string Texto53 { get; set; }
        public string Texto54 { get; set; }
        public string Texto55 { get; set; }
        public string Texto56 { get; set; }
        public string Texto57 { get; set; }

        /// <summary>
        /// No constructor assigns any Entero property, so all twelve start at 0 and change only
        /// through their setters.
        /// </summary>
        public int Entero1 { get; set; }
        public int Entero2 { get; set; }
        public int Entero3 { get; set; }
        public int Entero4 { get; set; }
        public int Entero5 { get; set; }
        public int Entero6 { get; set; }
        public int Entero7 { get; set; }
        public int Entero8 { get; set; }
        public int Entero9 { get; set; }
        public int Entero10 { get; set; }
        public int Entero11 { get; set; }
        public int Entero12 { get; set; }
        /// <summary>
		/// OJO: SE NECESITA UN CONSTRUCTOR VACÍO PARA EL JSON !
		/// </summary>
		public GeneralItem()
        {
        }
        /// <summary>
        /// Each overload copies its n-th argument into Texton, in order, and leaves every
        /// higher-numbered slot at its default.
        /// </summary>
        public GeneralItem(string elTexto1)
        {
            Texto1 = elTexto1;
        }
        public GeneralItem(string elTexto1, string elTexto2)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
        }
        public GeneralItem(string elTexto1, string elTexto2, string elTexto3)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
            Texto3 = elTexto3;
        }
        public GeneralItem(string elTexto1, string elTexto2, string elTexto3, string elTexto4)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
            Texto3 = elTexto3;
            Texto4 = elTexto4;
        }
        public GeneralItem(string elTexto1, string elTexto2, string elTexto3, string elTexto4, string elTexto5)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
            Texto3 = elTexto3;
            Texto4 = elTexto4;
            Texto5 = elTexto5;
        }
        public GeneralItem(string elTexto1, string elTexto2, string elTexto3, string elTexto4, string elTexto5, string elTexto6)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
            Texto3 = elTexto3;
            Texto4 = elTexto4;
            Texto5 = elTexto5;
            Texto6 = elTexto6;
        }
        public GeneralItem(string elTexto1, string elTexto2, string elTexto3, string elTexto4, string elTexto5, string elTexto6, string elTexto7)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
            Texto3 = elTexto3;
            Texto4 = elTexto4;
            Texto5 = elTexto5;
            Texto6 = elTexto6;
            Texto7 = elTexto7;
        }
        /// <summary>
        /// Has the same arity as the overload above. C# picks this one when the seventh argument is
        /// a bool: new GeneralItem("a","b","c","d","e","f", true) sets bTexto7 to true and leaves
        /// Texto7 null.
        /// </summary>
        public GeneralItem(string elTexto1, string elTexto2, string elTexto3, string elTexto4, string elTexto5, string elTexto6, bool elbTexto7)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
            Texto3 = elTexto3;
            Texto4 = elTexto4;
            Texto5 = elTexto5;
            Texto6 = elTexto6;
            bTexto7 = elbTexto7;
        }
        public GeneralItem(string elTexto1, string elTexto2, string elTexto3, string elTexto4, string elTexto5, string elTexto6, string elTexto7, string elTexto8)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
            Texto3 = elTexto3;
            Texto4 = elTexto4;
            Texto5 = elTexto5;
            Texto6 = elTexto6;
            Texto7 = elTexto7;
            Texto8 = elTexto8;
        }
        /// <summary>
        /// The nine-argument form is the last step before a jump to thirteen. Callers needing ten
        /// to twelve values must either pass null for the extra slots of the thirteen-argument
        /// overload or use the empty constructor plus setters.
        /// </summary>
        public GeneralItem(string elTexto1, string elTexto2, string elTexto3, string elTexto4, string elTexto5, string elTexto6, string elTexto7, string elTexto8, string elTexto9)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
            Texto3 = elTexto3;
            Texto4 = elTexto4;
            Texto5 = elTexto5;
            Texto6 = elTexto6;
            Texto7 = elTexto7;
            Texto8 = elTexto8;
            Texto9 = elTexto9;
        }
        /// <summary>
        /// Thirteen strings map one-to-one onto Texto1 to Texto13. Texto14 onward, Texto16 and
        /// bTexto7 keep their defaults.
        /// </summary>
        public GeneralItem(string elTexto1, string elTexto2, string elTexto3, string elTexto4, string elTexto5, string elTexto6, string elTexto7, string elTexto8, string elTexto9, string elTexto10, string elTexto11, string elTexto12, string elTexto13)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
            Texto3 = elTexto3;
            Texto4 = elTexto4;
            Texto5 = elTexto5;
            Texto6 = elTexto6;
            Texto7 = elTexto7;
            Texto8 = elTexto8;
            Texto9 = elTexto9;
            Texto10 = elTexto10;
            Texto11 = elTexto11;
            Texto12 = elTexto12;
            Texto13 = elTexto13;
        }
        /// <summary>
        /// Fifteen strings map onto Texto1 to Texto15. This is the widest overload that takes only
        /// strings; all wider ones require a bool in position sixteen.
        /// </summary>
        public GeneralItem(string elTexto1, string elTexto2, string elTexto3, string elTexto4, string elTexto5, string elTexto6, string elTexto7, string elTexto8, string elTexto9, string elTexto10, string elTexto11, string elTexto12, string elTexto13, string elTexto14, string elTexto15)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
            Texto3 = elTexto3;
            Texto4 = elTexto4;
            Texto5 = elTexto5;
            Texto6 = elTexto6;
            Texto7 = elTexto7;
            Texto8 = elTexto8;
            Texto9 = elTexto9;
            Texto10 = elTexto10;
            Texto11 = elTexto11;
            Texto12 = elTexto12;
            Texto13 = elTexto13;
            Texto14 = elTexto14;
            Texto15 = elTexto15;
        }
        /// <summary>
        /// Same as the fifteen-string overload plus the bool for Texto16. From here on, passing a
        /// string in sixteenth position will not compile.
        /// </summary>
        public GeneralItem(string elTexto1, string elTexto2, string elTexto3, string elTexto4, string elTexto5, string elTexto6, string elTexto7, string elTexto8, string elTexto9, string elTexto10, string elTexto11, string elTexto12, string elTexto13, string elTexto14, string elTexto15, bool elTexto16)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
            Texto3 = elTexto3;
            Texto4 = elTexto4;
            Texto5 = elTexto5;
            Texto6 = elTexto6;
            Texto7 = elTexto7;
            Texto8 = elTexto8;
            Texto9 = elTexto9;
            Texto10 = elTexto10;
            Texto11 = elTexto11;
            Texto12 = elTexto12;
            Texto13 = elTexto13;
            Texto14 = elTexto14;
            Texto15 = elTexto15;
            Texto16 = elTexto16;
        }
        /// <summary>
        /// Twenty-four slots: fifteen strings, the bool Texto16, then strings for Texto17 to
        /// Texto24. Slot numbers still match parameter positions, so the n-th argument goes to
        /// Texton.
        /// </summary>
        public GeneralItem(string elTexto1, string elTexto2, string elTexto3, string elTexto4, string elTexto5, string elTexto6, string elTexto7, string elTexto8, string elTexto9, string elTexto10, string elTexto11, string elTexto12, string elTexto13, string elTexto14, string elTexto15, bool elTexto16, string elTexto17, string elTexto18, string elTexto19, string elTexto20, string elTexto21, string elTexto22, string elTexto23, string elTexto24)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
            Texto3 = elTexto3;
            Texto4 = elTexto4;
            Texto5 = elTexto5;
            Texto6 = elTexto6;
            Texto7 = elTexto7;
            Texto8 = elTexto8;
            Texto9 = elTexto9;
            Texto10 = elTexto10;
            Texto11 = elTexto11;
            Texto12 = elTexto12;
            Texto13 = elTexto13;
            Texto14 = elTexto14;
            Texto15 = elTexto15;
            Texto16 = elTexto16;
            Texto17 = elTexto17;
            Texto18 = elTexto18;
            Texto19 = elTexto19;
            Texto20 = elTexto20;
            Texto21 = elTexto21;
            Texto22 = elTexto22;
            Texto23 = elTexto23;
            Texto24 = elTexto24;
        }
        /// <summary>
        /// Extends the twenty-four-slot overload with strings for Texto25 to Texto34. Everything
        /// above Texto34 stays null.
        /// </summary>
        public GeneralItem(string elTexto1, string elTexto2, string elTexto3, string elTexto4, string elTexto5, string elTexto6, string elTexto7, string elTexto8, string elTexto9, string elTexto10, string elTexto11, string elTexto12, string elTexto13, string elTexto14, string elTexto15, bool elTexto16, string elTexto17, string elTexto18, string elTexto19, string elTexto20, string elTexto21, string elTexto22, string elTexto23, string elTexto24, string elTexto25, string elTexto26, string elTexto27, string elTexto28, string elTexto29, string elTexto30, string elTexto31, string elTexto32, string elTexto33, string elTexto34)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
            Texto3 = elTexto3;
            Texto4 = elTexto4;
            Texto5 = elTexto5;
            Texto6 = elTexto6;
            Texto7 = elTexto7;
            Texto8 = elTexto8;
            Texto9 = elTexto9;
            Texto10 = elTexto10;
            Texto11 = elTexto11;
            Texto12 = elTexto12;
            Texto13 = elTexto13;
            Texto14 = elTexto14;
            Texto15 = elTexto15;
            Texto16 = elTexto16;
            Texto17 = elTexto17;
            Texto18 = elTexto18;
            Texto19 = elTexto19;
            Texto20 = elTexto20;
            Texto21 = elTexto21;
            Texto22 = elTexto22;
            Texto23 = elTexto23;
            Texto24 = elTexto24;
            Texto25 = elTexto25;
            Texto26 = elTexto26;
            Texto27 = elTexto27;
            Texto28 = elTexto28;
            Texto29 = elTexto29;
            Texto30 = elTexto30;
            Texto31 = elTexto31;
            Texto32 = elTexto32;
            Texto33 = elTexto33;
            Texto34 = elTexto34;
        }
        /// <summary>
        /// Fills Texto1 to Texto48. The positional mapping keeps holding, so the forty-eighth
        /// argument lands in Texto48.
        /// </summary>
        public GeneralItem(string elTexto1, string elTexto2, string elTexto3, string elTexto4, string elTexto5, string elTexto6, string elTexto7, string elTexto8, string elTexto9, string elTexto10, string elTexto11, string elTexto12, string elTexto13, string elTexto14, string elTexto15, bool elTexto16, string elTexto17, string elTexto18, string elTexto19, string elTexto20, string elTexto21, string elTexto22, string elTexto23, string elTexto24, string elTexto25, string elTexto26, string elTexto27, string elTexto28, string elTexto29, string elTexto30, string elTexto31, string elTexto32, string elTexto33, string elTexto34, string elTexto35, string elTexto36, string elTexto37, string elTexto38, string elTexto39, string elTexto40, string elTexto41, string elTexto42, string elTexto43, string elTexto44, string elTexto45, string elTexto46, string elTexto47 , string elTexto48)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
            Texto3 = elTexto3;
            Texto4 = elTexto4;
            Texto5 = elTexto5;
            Texto6 = elTexto6;
            Texto7 = elTexto7;
            Texto8 = elTexto8;
            Texto9 = elTexto9;
            Texto10 = elTexto10;
            Texto11 = elTexto11;
            Texto12 = elTexto12;
            Texto13 = elTexto13;
            Texto14 = elTexto14;
            Texto15 = elTexto15;
            Texto16 = elTexto16;
            Texto17 = elTexto17;
            Texto18 = elTexto18;
            Texto19 = elTexto19;
            Texto20 = elTexto20;
            Texto21 = elTexto21;
            Texto22 = elTexto22;
            Texto23 = elTexto23;
            Texto24 = elTexto24;
            Texto25 = elTexto25;
            Texto26 = elTexto26;
            Texto27 = elTexto27;
            Texto28 = elTexto28;
            Texto29 = elTexto29;
            Texto30 = elTexto30;
            Texto31 = elTexto31;
            Texto32 = elTexto32;
            Texto33 = elTexto33;
            Texto34 = elTexto34;
            Texto35 = elTexto35;
            Texto36 = elTexto36;
            Texto37 = elTexto37;
            Texto38 = elTexto38;
            Texto39 = elTexto39;
            Texto40 = elTexto40;
            Texto41 = elTexto41;
            Texto42 = elTexto42;
            Texto43 = elTexto43;
            Texto44 = elTexto44;
            Texto45 = elTexto45;
            Texto46 = elTexto46;
            Texto47 = elTexto47;
            Texto48 = elTexto48;
        }
        /// <summary>
        /// The widest overload covers every Texto slot from 1 to 57. Only bTexto7 and the Entero
        /// properties are left unset.
        /// </summary>
        public GeneralItem(string elTexto1, string elTexto2, string elTexto3, string elTexto4, string elTexto5, string elTexto6, string elTexto7, string elTexto8, string elTexto9, string elTexto10, string elTexto11, string elTexto12, string elTexto13, string elTexto14, string elTexto15, bool elTexto16, string elTexto17, string elTexto18, string elTexto19, string elTexto20, string elTexto21, string elTexto22, string elTexto23, string elTexto24, string elTexto25, string elTexto26, string elTexto27, string elTexto28, string elTexto29, string elTexto30, string elTexto31, string elTexto32, string elTexto33, string elTexto34, string elTexto35, string elTexto36, string elTexto37, string elTexto38, string elTexto39, string elTexto40, string elTexto41, string elTexto42, string elTexto43, string elTexto44, string elTexto45, string elTexto46, string elTexto47, string elTexto48, string elTexto49, string elTexto50, string elTexto51, string elTexto52, string elTexto53, string elTexto54, string elTexto55, string elTexto56, string elTexto57)
        {
            Texto1 = elTexto1;
            Texto2 = elTexto2;
            Texto3 = elTexto3;
            Texto4 = elTexto4;
            Texto5 = elTexto5;
            Texto6 = elTexto6;
            Texto7 = elTexto7;
            Texto8 = elTexto8;
            Texto9 = elTexto9;
            Texto10 = elTexto10;
            Texto11 = elTexto11;
            Texto12 = elTexto12;
            Texto13 = elTexto13;
            Texto14 = elTexto14;
            Texto15 = elTexto15;
            Texto16 = elTexto16;
            Texto17 = elTexto17;
            Texto18 = elTexto18;
            Texto19 = elTexto19;
            Texto20 = elTexto20;
            Texto21 = elTexto21;
            Texto22 = elTexto22;
            Texto23 = elTexto23;
            Texto24 = elTexto24;
            Texto25 = elTexto25;
            Texto26 = elTexto26;
            Texto27 = elTexto27;
            Texto28 = elTexto28;
            Texto29 = elTexto29;
            Texto30 = elTexto30;
            Texto31 = elTexto31;
            Texto32 = elTexto32;
            Texto33 = elTexto33;
            Texto34 = elTexto34;
            Texto35 = elTexto35;
            Texto36 = elTexto36;
            Texto37 = elTexto37;
            Texto38 = elTexto38;
            Texto39 = elTexto39;
            Texto40 = elTexto40;
            Texto41 = elTexto41;
            Texto42 = elTexto42;
            Texto43 = elTexto43;
            Texto44 = elTexto44;
            Texto45 = elTexto45;
            Texto46 = elTexto46;
            Texto47 = elTexto47;
            Texto48 = elTexto48;
            Texto49 = elTexto49;
            Texto50 = elTexto50;
            Texto51 = elTexto51;
            Texto52 = elTexto52;
            Texto53 = elTexto53;
            Texto54 = elTexto54;
            Texto55 = elTexto55;
            Texto56 = elTexto56;
            Texto57 = elTexto57;
        }
    }

    /// <summary>
    /// Static, process-wide storage. Every member exists once and keeps its value across pages
    /// until overwritten. The class does no locking, so concurrent writers see whichever assignment
    /// happened last.
    /// </summary>
    public static class VariablesGlobales
    {
        /// <summary>
        /// A field with no initializer, so it starts false. Being internal, only code in this
        /// assembly can read or write it.
        /// </summary>
        internal static bool EntrarCodigo;
        public static TipoModulo ModuloActual { get; set; }
        public static TipoCuenta TipoDeCuenta { get; set; }
        public static MyAppForm State { get; set; }
        public static bool Registro { get; set; }
        public static string Token { get; set; }
        public static string IdChat { get; set; }
        /// <summary>
        /// Like every string here, it starts null until some code assigns it.
        /// </summary>
        public static string _CuentaDatos { get; set; }

        /// <summary>
        /// None of these lists has an initializer, so each is null until assigned. Calling Add or
        /// reading Count before an assignment throws NullReferenceException.
        /// </summary>
        public static List<string> domicilio_ { get; set; }
        public static List<string> telefonos_ { get; set; }
        public static List<string> serviciosweb_ { get; set; }
        public static List<string> familiares_ { get; set; }
        public static List<string> asociados_ { get; set; }
        public static List<string> inscripciones_ { get; set; }
        public static List<string> infoAlumn_ { get; set; }
        public static List<string> infoProf_ { get; set; }
        /// <summary>
        /// Starts at 0 because it has no initializer.
        /// </summary>
        public static int TipoNotificacion { get; set; }

        public static Boolean mostrarBanderas { get; set; }
        public static Boolean iPhoneX { get; set; }
        public static Boolean CambiarWidth_Logo { get; set; }
        public static Boolean iPadPro129 { get; set; }
        /// <summary>
        /// A plain mutable static field initialized to 3000. Any code can change it at run time,
        /// and every later reader sees the new value.
        /// </summary>
        public static int ocultaralerta = 3000;
        /// <summary>
        /// Starts at 0. Only code in this assembly can touch it.
        /// </summary>
        internal static int PuntoControl;

        /// <summary>
        /// Readable from anywhere but assignable only inside this assembly because of the internal
        /// setter. It stays null until such an assignment happens.
        /// </summary>
        public static LoginPage login { get; internal set; }
        /// <summary>
        /// Pages keyed by int. Like the other collections here it starts null, and only code in
        /// this assembly can replace it.
        /// </summary>
        public static Dictionary<int, NavigationPage> ListaPages { get; internal set; }
        /// <summary>
        /// Keeping controls in static fields holds them reachable for as long as the process runs,
        /// even after the page that showed them is gone.
        /// </summary>
        internal static Label miPuntoControl;
        internal static ImageButton mibtnBuscar;
        internal static ImageButton mibtnEscanear;
        /// <summary>
        /// Both flags start false and can be set only from inside this assembly, though any code
        /// can read them.
        /// </summary>
        public static bool Actualizar { get; internal set; }
        public static bool EsPorNombre { get; internal set; }
        /// <summary>
        /// Starts at 0 and can be set from anywhere through its public setter.
        /// </summary>
        public static int Version { get; set; }
        public static bool PreguntarGuardado { get; set; }
        /// <summary>
        /// Both enrolment lists start null and can be replaced only from inside this assembly.
        /// Callers holding a reference keep seeing the old list after a replacement.
        /// </summary>
        public static List<Asociado> EnrolamientoAlumnos { get; internal set; }
        public static List<MiAlumno> TempEnrolamientoAlumnos { get; internal set; }
    }

    /// <summary>
    /// A two-string record. The empty constructor does nothing, so Id and Nombre are null until
    /// set.
    /// </summary>
    public class MiAlumno
    {
        public string Id { get; set; }
        public string Nombre { get; set; }

        public MiAlumno()
        {

        }
    }

    /// <summary>
    /// Has no parameterless constructor, so creating one requires the name, door and schedule
    /// values. Estado is never set by the constructor and starts null.
    /// </summary>
    public class AlumnoVPT
    {
        public string Nombre { get; set; }
        public string Puerta { get; set; }
        public string Horario { get; set; }
        public string Estado { get; set; }
        public string Fotografia { get; set; }

        /// <summary>
        /// Arguments are stored as given, with no null or empty checks.
        /// </summary>
        public AlumnoVPT(string ElNombre, string LaPuerta, string ElHorario)
        {
            // Every new instance starts with this file name in Fotografia, which callers may
            // overwrite afterwards through the public setter.
            Fotografia = "avatar.png";
            Nombre = ElNombre;
            Puerta = LaPuerta;
            Horario = ElHorario;
        }
    }
}
