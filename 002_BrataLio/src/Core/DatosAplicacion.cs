/*
 * Keeps the app's state: accounts registered on the device, keyed by "Institucion-Usuario", the
 * active account, the server token, the device type and a bag of loosely typed parameters.
 * Accounts are created from a registration response and stored with a validator instead of the
 * password, so Ingresar can check credentials locally by regenerating that validator. Deleting an
 * account first asks the server through Seguridad, and only on success removes local data and
 * saves this object with Utils.GuardaArchivoDatosPrincipales. Reading TokenServer starts a refresh
 * through ValidaTokenServer, which requests a new token for the current account's UID when the
 * stored one is missing or invalid.
 */
using Acr.UserDialogs;
using ResourceAPI.Entidades;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrataLio.Core
{
    public class DatosAplicacion
    {
        public string AppID { get; set; }
        public string TokenPUSH { get; set; }
        /// <summary>
        /// Backing field that ObtenTokenServer and ValidaTokenServer read directly, so checking the
        /// token does not re-enter the getter and start another refresh.
        /// </summary>
        private Token tokenServer;
        public Token TokenServer
        {
            get
            {
                // The returned task is not awaited, so the getter returns whatever tokenServer
                // holds when that call yields; a new token replaces it once ObtenTokenServer's
                // request completes.
                ValidaTokenServer("");
                return tokenServer;
            }
            set
            {
                tokenServer = value;
            }
        }
        /// <summary>
        /// Key is institution and user joined by a hyphen, e.g. "UNI" and "ana" give "UNI-ana"; the
        /// same key names the account's stored files in GuardarArchivoBinario and BorraDatosCuenta.
        /// </summary>
        public Dictionary<string, Cuenta> CuentasRegistradas { get; set; }
        public string CuentaUltima { get; set; }
        /// <summary>
        /// Holds a key of CuentasRegistradas; ObtenTokenServer treats null or "-" (two empty parts
        /// joined) as no active account.
        /// </summary>
        public string CuentaActual { get; set; }
        public string CuentaTutor { get; set; }

        public TipoDispositivo Dispositivo { get; set; }
        public DicParametros Parametros { get; set; }
        public string sError { get; set; }
        bool HabilitarAlertasDePrueba = false;
        public DatosAplicacion()
        {
        }
        /// <summary>
        /// Adds or replaces the account and saves its photo, returning false on any null argument
        /// or thrown exception; unlike BorrarCuenta it does not call GuardaArchivoDatosPrincipales.
        /// </summary>
        internal async Task<bool> AgregarCuenta(string Institucion, string Usuario, string Password, MobilRegistroResponse Registro, bool Recordar, string NombrePortal = null)
        {
            if (Registro == null || Institucion == null || Usuario == null || Password == null)
                return false;
            try
            {
                if (CuentasRegistradas == null)
                {
                    CuentasRegistradas = new Dictionary<string, Cuenta>();
                }
                // Throws if Registro.Persona is null; the outer catch then turns that into false.
                Cuenta cuenta = new Cuenta(Institucion, Usuario, Password, Registro, Recordar, NombrePortal);
                if (!CuentasRegistradas.ContainsKey(Institucion + "-" + Usuario))
                {
                    CuentasRegistradas.Add((Institucion + "-" + Usuario), cuenta);
                }
                else
                {
                    // Overwriting stores a brand new Cuenta, so per-account settings such as Tema,
                    // TemaNocturno and the voceo fields go back to their defaults.
                    CuentasRegistradas[Institucion + "-" + Usuario] = cuenta;
                }
                if (Utils.NotNullorEmpty(Registro.Persona.Foto))
                {
                    // Photo write errors are swallowed so the account still counts as added.
                    try
                    {
                        await Utils.GuardarArchivoBinario(new Archivo() { Nombre = "Foto.jpg", Data = Registro.Persona.Foto }, Institucion + "-" + Usuario);
                    }
                    catch
                    {

                    }
                }
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Builds the "Institucion-Usuario" key and delegates; empty or null parts return false
        /// before any lookup.
        /// </summary>
        internal async Task<bool> BorrarCuenta(string Institucion, string Usuario)
        {
            if (!Utils.NotNullorEmpty(Institucion) || !Utils.NotNullorEmpty(Usuario))
                return false;
            try
            {
                return await BorrarCuenta(Institucion + "-" + Usuario);
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Returns false for an empty key, an unknown key, a null dictionary or a server rejection;
        /// in all those cases local data is left unchanged.
        /// </summary>
        internal async Task<bool> BorrarCuenta(string Cuenta)
        {
            if (!Utils.NotNullorEmpty(Cuenta))
                return false;
            try
            {
                if (CuentasRegistradas != null)
                {
                    if (CuentasRegistradas.ContainsKey(Cuenta))
                    {
                        // Gets a token for this account's own UID rather than using TokenServer,
                        // which belongs to CuentaActual and may be a different account.
                        var TempToken = await Seguridad.GetToken(CuentasRegistradas[Cuenta].UID, Application.Current.MainPage);
                        // Int64.Parse throws on a non-numeric IDPersona; the catch below then
                        // returns false without contacting the server.
                        var resultado = await Seguridad.BorrarCuenta(CuentasRegistradas[Cuenta].Institucion, Int64.Parse(CuentasRegistradas[Cuenta].IDPersona), CuentasRegistradas[Cuenta].UID, TempToken);
                        if (resultado.SinError)
                        {
                            // Local removal happens only after the server confirms, so a failed
                            // server call keeps the account available on the device.
                            CuentasRegistradas.Remove(Cuenta);
                            //Borra todos los datos almacenados de la cuenta
                            await Utils.BorraDatosCuenta(Cuenta);
                            if (CuentaActual != null)
                            {
                                if (CuentaActual.Equals(Cuenta))
                                {
                                    CuentaActual = null;
                                }
                            }
                            await Utils.GuardaArchivoDatosPrincipales(this);
                            return true;
                        }
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// Forgets every account and the active one locally without any server call; returns false
        /// when no dictionary exists yet.
        /// </summary>
        internal async Task<bool> DesvincularCuentas()
        {
            try
            {
                if (CuentasRegistradas != null)
                {
                    CuentasRegistradas.Clear();
                    CuentaActual = null;
                    await Utils.GuardaArchivoDatosPrincipales(this);
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// Checks credentials offline, in this order: missing field gives DatosIncompletos, null
        /// dictionary gives NoHayCuentas, unknown key gives CuentaInexistente, and a validator
        /// mismatch gives DatosIncorrectos.
        /// </summary>
        internal ResLogin Ingresar(string Institucion, string Usuario, string Password, out string Mensaje)
        {
            if (Utils.NotNullorEmpty(Institucion) && Utils.NotNullorEmpty(Usuario) && Utils.NotNullorEmpty(Password))
            {
                if (CuentasRegistradas != null)
                {
                    try
                    {
                        if (CuentasRegistradas.ContainsKey(Institucion + "-" + Usuario))
                        {
                            // The stored validator was built from the same three inputs in the
                            // Cuenta constructor, so equal inputs produce an equal string and
                            // CompareTo returns 0.
                            if (Seguridad.GeneraValidadorCuenta(Institucion, Usuario, Password).CompareTo(CuentasRegistradas[Institucion + "-" + Usuario].Validador) == 0)
                            {
                                Mensaje = "Autenticación correcta.";
                                return ResLogin.IngresoCorrecto;
                            }
                            else
                            {
                                Mensaje = "Datos incorrectos.";
                                return ResLogin.DatosIncorrectos;
                            }
                        }
                        else
                        {
                            Mensaje = "La cuenta no existe.";
                            return ResLogin.CuentaInexistente;
                        }
                    }
                    catch (Exception ex)
                    {
                        Mensaje = ex.Message;
                        return ResLogin.ErrorInesperado;
                    }
                }
                else
                {
                    Mensaje = "No hay cuentas registradas.";
                    return ResLogin.NoHayCuentas;
                }
            }
            else
            {
                Mensaje = "Favor de llenar todos los datos.";
                return ResLogin.DatosIncompletos;
            }
        }

        /// <summary>
        /// Assigns through the setter, which does no validation, so storing the token cannot
        /// trigger another refresh.
        /// </summary>
        public async Task<bool> ObtenTokenServer()
        {
            try
            {
                if (CuentaActual != null)
                    if (CuentaActual.CompareTo("-") != 0)
                    {
                        // Throws KeyNotFoundException if CuentaActual is not registered; the catch
                        // shows the message on the main page and returns false.
                        TokenServer = await Seguridad.GetToken(CuentasRegistradas[CuentaActual].UID);
                        return tokenServer != null;
                    }
                return false;
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Entendido");
            }
            return false;
        }
        /// <summary>
        /// Returns true with no network request while the stored token is present and esValido
        /// reports it usable.
        /// </summary>
        internal async Task<bool> ValidaTokenServer(string Mensaje)
        {
            if (tokenServer != null && tokenServer.esValido())
            {
                return true;
            }
            else
            {
                return await ObtenTokenServer();
            }
        }
        /// <summary>
        /// Compares against the Dispositivo value set elsewhere; both checks are false for any
        /// other TipoDispositivo.
        /// </summary>
        internal bool EsTableta()
        {
            return Dispositivo.Equals(TipoDispositivo.Tableta);
        }
        internal bool EsTelefono()
        {
            return Dispositivo.Equals(TipoDispositivo.Telefono);
        }
    }

    /// <summary>
    /// Typed access to a dictionary of objects: each getter returns the given default when the
    /// dictionary is null, the key is missing, the value is null, or conversion throws.
    /// </summary>
    public class DicParametros
    {
        internal Dictionary<string, object> Parametros { get; set; }
        internal string ObtenParametroCadena(string Llave, string ValorPredeterminado)
        {
            if (ExisteLlaveYTieneValor(Llave))
            {
                try
                {
                    return Parametros[Llave].ToString();
                }
                catch
                {
                    return ValorPredeterminado;
                }
            }
            else
            {
                return ValorPredeterminado;
            }
        }
        internal int ObtenParametroEntero(string Llave, int ValorPredeterminado)
        {
            if (ExisteLlaveYTieneValor(Llave))
            {
                try
                {
                    // A stored "12" returns 12, "abc" throws FormatException and yields the
                    // default, and a double 2.5 rounds to even, giving 2.
                    return Convert.ToInt32(Parametros[Llave]);
                }
                catch
                {
                    return ValorPredeterminado;
                }
            }
            else
            {
                return ValorPredeterminado;
            }
        }
        internal bool ObtenParametroBoleano(string Llave, bool ValorPredeterminado)
        {
            if (ExisteLlaveYTieneValor(Llave))
            {
                try
                {
                    // Strings "true" or "False" convert regardless of case, a string "1" throws
                    // and yields the default, while a numeric 1 converts to true.
                    return Convert.ToBoolean(Parametros[Llave]);
                }
                catch
                {
                    return ValorPredeterminado;
                }
            }
            else
            {
                return ValorPredeterminado;
            }
        }
        internal float ObtenParametroFloat(string Llave, float ValorPredeterminado)
        {
            if (ExisteLlaveYTieneValor(Llave))
            {
                try
                {
                    // String values are parsed with the current culture, so a decimal separator
                    // that does not match it makes the conversion throw and the default is
                    // returned.
                    return Convert.ToSingle(Parametros[Llave]);
                }
                catch
                {
                    return ValorPredeterminado;
                }
            }
            else
            {
                return ValorPredeterminado;
            }
        }
        internal object ObtenParametroObjeto(string Llave, object ValorPredeterminado)
        {
            if (ExisteLlaveYTieneValor(Llave))
            {
                try
                {
                    return Parametros[Llave];
                }
                catch
                {
                    return ValorPredeterminado;
                }
            }
            else
            {
                return ValorPredeterminado;
            }
        }
        /// <summary>
        /// Creates the dictionary on first use, so it stays null until a parameter is saved; saving
        /// an existing key overwrites its value.
        /// </summary>
        internal void GuardaParametro(string Llave, object Valor)
        {
            if (Parametros == null)
            {
                Parametros = new Dictionary<string, object>();
            }
            if (Parametros.ContainsKey(Llave))
            {
                Parametros[Llave] = Valor;
            }
            else
            {
                Parametros.Add(Llave, Valor);
            }
        }
        internal void BorraParametro(string Llave)
        {
            if (Parametros != null)
            {
                if (Parametros.ContainsKey(Llave))
                {
                    Parametros.Remove(Llave);
                }
            }
        }
        /// <summary>
        /// Leaves an empty dictionary rather than null, so later lookups still find no keys and
        /// return defaults.
        /// </summary>
        internal void BorraTodosLosParametros()
        {
            Parametros = new Dictionary<string, object>();
        }

        /// <summary>
        /// A key stored with a null value counts as absent, so every getter returns its default for
        /// it.
        /// </summary>
        internal bool ExisteLlaveYTieneValor(string Llave)
        {
            if (Parametros != null && Parametros.ContainsKey(Llave) && Parametros[Llave] != null) return true;
            return false;
        }
    }

    /// <summary>
    /// One registered account as stored on the device, holding identity data from the registration
    /// response plus per-account display settings.
    /// </summary>
    public class Cuenta
    {
        public string UID { get; set; }
        public string Usuario { get; set; }
        public string NombreUsuario { get; set; }
        public string Institucion { get; set; }
        public string NombrePortal { get; set; }
        public string Validador { get; set; }
        public string Foto { get; set; }
        public int Sexo { get; set; }
        public string IDPersona { get; set; }
        public List<TipoUsuario> Roles { get; set; }
        public bool Recordar { get; set; }
        public bool RecordarInstitucion { get; set; }
        public bool RecordarUsuario { get; set; }
        public bool IngresoManual { get; set; }

        //Personalizados
        public string SegundosVoceoAlumnos { get; set; }
        public string NumAlumnosVoceo { get; set; }
        public int Tema { get; set; }
        public bool TemaNocturno { get; set; }
        public Cuenta()
        {

        }
        /// <summary>
        /// The password is only fed to GeneraValidadorCuenta and is never stored; UID comes from
        /// IdMobilRegistro and is later used to request tokens and delete the account.
        /// </summary>
        public Cuenta(string LaInstitucion, string ElUsuario, string ElPassword, MobilRegistroResponse ElRegistro, bool Autologin, string NomPortal)
        {
            this.Usuario = ElUsuario;
            if (ElRegistro != null)
            {
                // Joins name and both surnames with single spaces, e.g. "Ana", "Ruiz", "Sol" give
                // "Ana Ruiz Sol".
                this.NombreUsuario = ElRegistro.Persona.Nombre + " " + ElRegistro.Persona.ApellidoPaterno + " " + ElRegistro.Persona.ApellidoMaterno;
            }
            this.Institucion = LaInstitucion;
            this.NombrePortal = NomPortal;
            this.Validador = Seguridad.GeneraValidadorCuenta(LaInstitucion, ElUsuario, ElPassword);
            this.Recordar = Autologin;
            UID = ElRegistro.IdMobilRegistro;

            Foto = ElRegistro.Persona.Foto;
            Sexo = ElRegistro.Persona.Sexo;
            Roles = ElRegistro.Roles;
            IDPersona = ElRegistro.Persona.Id;
        }
    }
    /// <summary>
    /// Only institution and user, with no credentials, validator or personal data.
    /// </summary>
    public class CuentaLite
    {
        public string Usuario { get; set; }
        public string Institucion { get; set; }

        public CuentaLite()
        {
        }

        public CuentaLite(string LaInstitucion, string ElUsuario)
        {
            this.Usuario = ElUsuario;
            this.Institucion = LaInstitucion;
        }
    }
}
