/*
 * Starts the app as its Android entry activity, and bridges the Forms pages to USB serial
 * thermometers and the proximity sensor. OnCreate sets up Forms, the USB and sensor services, then
 * awaits IniciaAplicacion, which loads and prunes the saved accounts, tries autologin and leaves
 * destino and State for LoadApplication. OnResume subscribes to MessagingCenter messages:
 * "TermometroSeleccionado" stores the chosen model, "BotonProbarClick" opens its port with one of
 * two serial libraries, and "TDLeer" sends a read command. Bytes from either library go through
 * LeerDatosRecibidos, which parses them with termometro and publishes "TemperaturaLeida". The
 * shared fields termometro, the two ports and their managers tie these paths together, so a
 * thermometer must be selected before a port can be opened.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Widget;
using Android.OS;
using System.Threading.Tasks;
using System.IO;
#pragma warning disable XI0000 // La sobrecarga AVOID obsoleta debe tener un atributo [Obsolete].
using Android.Content;
using Xamarin.Essentials;
using BrataLio.UI;
using Plugin.Permissions;
using Android.Views;
using System.Windows.Input;
using BrataLio.ViewModel;
using InteractiveAlert;
using Android.Hardware;
using static Android.Hardware.SensorManager;
using ZXing.Net.Mobile.Android;
using System.Linq;
using Android.Hardware.Usb;
using Java.Lang;
using static Android.Views.View;

using Hoho.Android.UsbSerial.Driver;
using Com.Hoho.Android.Usbserial.Util;
using Com.Hoho.Android.Usbserial.Driver;
using Hoho.Android.UsbSerial.Extensions;
using System.Text;
using System.Collections;
using Acr.UserDialogs;
using System.Threading.Tasks;
using Android.Graphics;
using BrataLio.Core;
using Xamarin.Forms;
using Plugin.Connectivity;
using Plugin.Toasts;

using Color = Android.Graphics.Color;
using Application = Android.App.Application;
using Button = Xamarin.Forms.Button;
using ResourceAPI.Entidades;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataLio.Droid
{
    /// <summary>
    /// The USB-attached intent filter with its device_filter metadata lets Android deliver matching
    /// device attachments to this activity. Handling ScreenSize and Orientation changes keeps the
    /// activity alive on rotation, so OnCreate and its autologin do not run again.
    /// </summary>
    [IntentFilter(new[] { Android.Hardware.Usb.UsbManager.ActionUsbDeviceAttached })]
    [MetaData(Android.Hardware.Usb.UsbManager.ActionUsbDeviceAttached, Resource = "@xml/device_filter")]
    [Activity(Label = "Bratalio", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, 
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, 
        ScreenOrientation = ScreenOrientation.FullSensor)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity, BrataLio.Core.Interfaces.ICloseApplication, BrataLio.Core.Interfaces.ColorComponentes, ISensorEventListener, Com.Hoho.Android.Usbserial.Util.SerialInputOutputManager.IListener
    {
        // Start target passed to App: 0 when no login completed (failure, no token, no connection,
        // exception) and 1 only after a full autologin.
        private int destino;
        private string Usuario;
        private string Institucion;
        // Holds the loaded account data in DatosGen; built in IniciaAplicacion and handed to App
        // once startup finishes.
        private MyAppForm State;
        private bool Autologin;

        internal static readonly string CHANNEL_ID = "com.velvaren.biosafeescolar.Broadcast";
        internal static readonly string CHANNEL_NAME = "Notificaciones generales";

        private readonly string[] Permisos =
        {
            Android.Manifest.Permission.Camera,
            Android.Manifest.Permission.ReadExternalStorage,
            Android.Manifest.Permission.WriteExternalStorage
        };
        
        // Order matters here: the tab and toolbar layouts are set before base.OnCreate, Forms.Init
        // runs before any Forms object is used, and the proximity listener registration makes
        // OnSensorChanged fire on this activity.
        protected override async void OnCreate(Bundle bundle)
        {
            ToastNotification.Init(this);

            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);
            global::Xamarin.Forms.Forms.Init(this, bundle);
            administradorUsb = (UsbManager)GetSystemService(UsbService);
            administradorDeSensores = (SensorManager)GetSystemService(SensorService);
            sensorDeProximidad = administradorDeSensores.GetDefaultSensor(SensorType.Proximity);
            administradorDeSensores.RegisterListener(this, sensorDeProximidad, SensorDelay.Normal);

            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            var permisos = CrossPermissions.Current;
            // LoadApplication waits for IniciaAplicacion, so App receives the final destino and
            // State; the returned bool is not used, because destino carries the outcome.
            var t = await IniciaAplicacion();
            LoadApplication(new App(destino, State));
        }
        // Accounts live in a dictionary keyed "Institucion-Usuario". After removing the current
        // one, the loop keeps overwriting CuentaActual, so the last remembered account wins: with
        // A (Recordar), B and C (Recordar) and B current, CuentaActual ends as C's key.
        private async Task VerificarA2F()
        {
            // A non-empty "2FA" value marks a sign-in whose second factor was never confirmed. The
            // flag is cleared first, so the cleanup runs only once. It is awaited once State is
            // loaded, so the account is gone before autologin picks one.
            string noConfirmado = await SecureStorage.GetAsync("2FA");

            if (!string.IsNullOrEmpty(noConfirmado))
            {
                await SecureStorage.SetAsync("2FA", string.Empty);
                if (State != null && State.DatosGen != null && State.DatosGen.CuentaActual != null)
                {
                    var cta = State.DatosGen.CuentaActual;
                    State.DatosGen.CuentasRegistradas.Remove(cta);
                    foreach (var cuenta in State.DatosGen.CuentasRegistradas)
                        if (cuenta.Value.Recordar)
                        {
                            State.DatosGen.CuentaActual = cuenta.Value.Institucion + "-" + cuenta.Value.Usuario;
                            State.DatosGen.CuentaUltima = cuenta.Value.Institucion + "-" + cuenta.Value.Usuario;
                        }
                    // The data is saved and then read back, so State.DatosGen matches what is on
                    // disk.
                    var guarda2 = Core.Utils.GuardaArchivoDatosPrincipalesSync(State.DatosGen);
                    State.DatosGen = Core.Utils.CargaArchivoDatosPrincipalesSync();
                    if (State.DatosGen.CuentasRegistradas.Count == 0)
                        destino = 0;
                }
            }
        }
        // Returns false only when the token request fails, the connection is down or the download
        // call throws. A failed autologin still returns true with destino 0, so callers must read
        // destino, not the result.
        public async Task<bool> IniciaAplicacion()
        {
            App.sProcesoActual = "";
            State = new MyAppForm();

            if (State.DatosGen == null)
            {

                State.DatosGen = new BrataLio.Core.DatosAplicacion();
                // If loading throws, DatosGen stays the empty DatosAplicacion created above and
                // the 2FA cleanup is skipped, so startup continues with no accounts.
                try
                {
                    State.DatosGen = Core.Utils.CargaArchivoDatosPrincipalesSync();
                    await VerificarA2F();
                }
                catch (System.Exception es)
                {
                }

                System.Collections.Generic.List<string> lst = new System.Collections.Generic.List<string>();
                try
                {
                    if (State.DatosGen.CuentasRegistradas != null)
                    {
                        // Keys containing a space are collected first and removed in a second
                        // loop, because removing from a dictionary while enumerating it throws.
                        // For example, a key "Inst-ab cd" is dropped.
                        foreach (var cta in State.DatosGen.CuentasRegistradas)
                            if (cta.Key.Contains(" "))
                                lst.Add(cta.Key);
                        foreach (string cta in lst)
                            State.DatosGen.CuentasRegistradas.Remove(cta);
                        // With no accounts left, the current account and DatosActuales are cleared
                        // so nothing refers to a removed key.
                        if (State.DatosGen.CuentasRegistradas.Count.Equals(0))
                        {
                            State.DatosActuales = null;
                            State.DatosGen.CuentaActual = null;
                        }
                    }
                }
                catch (System.Exception ex1)
                {
                }

                //CAMBIA EL ARCHIVO PARA PODER AGREGAR CUENTAS.
                try
                {
                    // Writes the pruned account list back so the file matches the removals made
                    // above.
                    Core.Utils.GuardaArchivoDatosPrincipalesSync(State.DatosGen);
                }
                catch (System.Exception err)
                {
                }
            }

            // An AppID is created only when it is empty, before autologin receives DatosGen.
            if (!BrataLio.Core.Utils.NotNullorEmpty(State.DatosGen.AppID))
            {
                State.DatosGen.AppID = BrataLio.Core.Seguridad.CrearAppId();
            }

            try
            {
                // A null result or Item1 false means no remembered account could log in; Item2
                // supplies the account used to rebuild the CuentaActual key.
                var respuesta = await Core.Autenticacion.Autologin(State.DatosGen);
                if (respuesta is object)
                {
                    if (respuesta.Item1)
                    {
                        // Es autenticación correcta.
                        State.DatosGen.CuentaActual = respuesta.Item2.Institucion + "-" + respuesta.Item2.Usuario;
                        // A server token is required before any data download; without it startup
                        // falls back to destino 0.
                        bool pOk = await State.DatosGen.ObtenTokenServer();
                        if (!pOk)
                        {
                            destino = 0;
                            return false;
                        }

                        var connections = CrossConnectivity.Current.IsConnected ? "Conectado" : "No conectado";

                        if (!connections.Equals("Conectado"))
                        {
                            // RunOnUiThread posts the dialog to the UI thread; the method itself
                            // returns immediately with destino 0.
                            RunOnUiThread(() =>
                            {
                                new Android.App.AlertDialog.Builder(this).SetTitle("Error de conexión")
                                    .SetMessage("Se perdió la conexión a internet.").SetPositiveButton("Entendido", (senderAlert, args) =>
                                    {
                                        return;
                                    }).Show();
                            });
                            destino = 0;
                            return false;
                        }
                        else
                        {
                            try
                            {
                                Task.WhenAll(ServidorRecursos.DescargaDatosAsync(State, TipoCuenta.Cuenta));
                            }
                            catch
                            {
                                destino = 0;
                                return false;
                            }
                        }

                        // Reached only after autologin, the token and the connectivity check all
                        // succeed.
                        destino = 1;
                    }
                    else
                    {
                        destino = 0;
                    }
                }
                else
                    destino = 0;
            }
            catch (System.Exception e)
            {
                // Any exception from the autologin path falls back to destino 0 and still returns
                // true.
                destino = 0;
            }

            return true;
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            try
            {
                // The result is forwarded to Xamarin.Essentials, then to Plugin.Permissions, then
                // to the base class; if one throws, the rest are skipped and the exception is
                // swallowed.
                PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
            catch
            {

            }
        }
        public void CambiarColorComponentes(MyAppForm State, bool DeLogin)
        {
            try
            {
                // Runs only when the call is not from login and the current account does not use
                // night mode. A CuentaActual that is missing from CuentasRegistradas throws in the
                // indexer and is swallowed by the catch.
                var currentTheme = Xamarin.Forms.Forms.Context.Resources;
                if (!DeLogin)
                    if (State.DatosGen.CuentaActual != null && !State.DatosGen.CuentasRegistradas[State.DatosGen.CuentaActual].TemaNocturno)
                    {
                        switch (State.DatosGen.CuentasRegistradas[State.DatosGen.CuentaActual].Tema)
                        {
                            case 0:
                                break;
                            case 1:
                                break;
                            case 2:
                                break;
                            case 3:
                                break;
                            case 4:
                                break;
                            case 5:
                                break;
                            default:
                                break;
                        }
                    }
            }
            catch
            {

            }
        }
        protected override async void OnResume()
        {
            base.OnResume();
            // Each subscription is removed before it is added, because OnResume runs on every
            // return to the foreground and a repeated Subscribe would run the handler once per
            // registration.
            MessagingCenter.Unsubscribe<Button>(this, "TDLeer");
            // "TDLeer" sends the read command to an already opened port; it opens nothing itself.
            MessagingCenter.Subscribe<Button>(this, "TDLeer", btnProbar =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    ActivarLecturaThermoDoc();
                });
            });
            MessagingCenter.Unsubscribe<TermometroModel>(this, "TermometroSeleccionado");
            MessagingCenter.Subscribe<TermometroModel>(this, "TermometroSeleccionado", (termometroSeleccionado) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Every later write, sensor and parse step reads this field, so it must be set
                    // before "BotonProbarClick" can open a port.
                    termometro = termometroSeleccionado;
                });
            });
            MessagingCenter.Unsubscribe<Button>(this, "BotonProbarClick");
            MessagingCenter.Subscribe<Button>(this, "BotonProbarClick", (btnProbar) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Without a selected thermometer the user is asked to pick one. With no USB
                    // device attached the message is ignored silently.
                    if (termometro == null)
                    {
                        RunOnUiThread(() =>
                        {
                            new Android.App.AlertDialog.Builder(this).SetTitle("Seleccionar termómetro").SetMessage("Por favor, seleccione un termómetro.")
                              .SetPositiveButton("Entendido", (senderAlert, args) => { return; }).Show();
                        });
                    }
                    else
                        if (administradorUsb.DeviceList.Count != 0)
                    {
                        // Type T_K3_3 uses the Com.Hoho library, whose manager calls OnNewData on
                        // this activity. Every other type uses Hoho.Android.UsbSerial with a
                        // DataReceived event.
                        if (termometro.Tipo.Equals(TermometroModel.T_K3_3))
                        {
                            //SICAM NUEVO
                            try
                            {
                                // Only the first driver found and its first port are used, even
                                // when several devices are attached.
                                var availableDrivers = await EncontrarControladores(administradorUsb);

                                var controlador = availableDrivers[0];
                                puertoSerialUsb = controlador.Ports[0];

                                if (controlador == null)
                                {
                                    btnProbar.IsEnabled = true;
                                    throw new System.Exception("Termómetro no encontrado.");
                                }

                                // The request shows the system prompt and waits; if the user
                                // denies it, no port is opened and no message is shown.
                                bool permisosUsbPermitidos = await administradorUsb.RequestPermissionAsync(puertoSerialUsb.Driver.Device, this);

                                if (permisosUsbPermitidos)
                                {
                                    var conexion = administradorUsb.OpenDevice(controlador.Device);

                                    if (conexion == null)
                                    {
                                        this.RunOnUiThread(() =>
                                        {
                                            new Android.App.AlertDialog.Builder(this).SetTitle("Debug").SetMessage("Conexión nul")
                                               .SetPositiveButton("Entendido", (senderAlert, args) => { return; }).Show();
                                        });
                                        return;
                                    }

                                    puertoSerialUsb.Open(conexion);

                                    // Fixed line settings for this model: 115200 baud, 8 data
                                    // bits, 1 stop bit and parity value 0.
                                    puertoSerialUsb.SetParameters(
                                        115200,
                                        8,
                                        1,
                                        0);
                                    puertoSerialUsb.SetBreak(false);

                                    // Start begins the library's background read loop, which
                                    // delivers chunks to OnNewData and errors to OnRunError.
                                    administradorSerialEntradaSalida = new Com.Hoho.Android.Usbserial.Util.SerialInputOutputManager(puertoSerialUsb, this);
                                    administradorSerialEntradaSalida.Start();
                                }
                            }
                            catch (System.Exception e1)
                            {
                            }
                        }
                        else
                        {
                            try
                            {
                                // Unlike EncontrarControladores, this probe runs synchronously on
                                // the UI thread and uses the extended probe table.
                                var availableDrivers = EncontrarControladores2(administradorUsb);

                                var controlador = availableDrivers[0];
                                puertoSerialUsb2 = controlador.Ports[0];

                                if (controlador == null)
                                    throw new System.Exception("Driver K3 no encontrado.");

                                bool permisosUsbPermitidos = await administradorUsb.RequestPermissionAsync(puertoSerialUsb2.Driver.Device, this);

                                if (permisosUsbPermitidos)
                                {
                                    // Baud rate and data bits come from the selected model rather
                                    // than fixed values, so each thermometer type defines its own
                                    // line settings.
                                    administradorSerialEntradaSalida2 = new Hoho.Android.UsbSerial.Extensions.SerialInputOutputManager(puertoSerialUsb2)
                                    {
                                        BaudRate = (int)termometro.BaudRate,
                                        DataBits = termometro.DataBits
                                    };
                                    administradorSerialEntradaSalida2.DataReceived += (sender, e) =>
                                    {
                                        // DataReceived is raised off the UI thread; marshalling
                                        // lets LeerDatosRecibidos show dialogs and send messages
                                        // on the UI thread.
                                        RunOnUiThread(() => { LeerDatosRecibidos(e.Data); });
                                    };
                                    try
                                    {
                                        // The port is opened only when it is not open yet, so
                                        // pressing the button again does not reopen a working
                                        // connection. An IOException while opening ends the
                                        // handler without a message.
                                        if (administradorSerialEntradaSalida2 != null && !administradorSerialEntradaSalida2.IsOpen)
                                        {
                                            administradorSerialEntradaSalida2.Open(administradorUsb);
                                        }
                                    }
                                    catch (Java.IO.IOException e3)
                                    {
                                        return;
                                    }
                                }
                            }
                            catch (System.Exception e1)
                            {
                            }
                        }
                    }
                });
            });
        }
        private const int requestId = 0;
        /*###################################################################
         * VARIABLES USB
         * #################################################################*/
        private const int WRITE_WAIT_MILLIS = 100;
        // Set in OnCreate; the OnResume handlers read it, so they depend on OnCreate having run
        // first.
        private UsbManager administradorUsb;
        // Only one of the two port fields is set, depending on the thermometer type chosen when
        // the port was opened.
        private Com.Hoho.Android.Usbserial.Driver.IUsbSerialPort puertoSerialUsb;
        private Hoho.Android.UsbSerial.Driver.UsbSerialPort puertoSerialUsb2;
        private Com.Hoho.Android.Usbserial.Util.SerialInputOutputManager administradorSerialEntradaSalida;
        private Hoho.Android.UsbSerial.Extensions.SerialInputOutputManager administradorSerialEntradaSalida2;
        private BrataLio.ViewModel.TermometroModel termometro = null;
        /*#################################################################*/
        private SensorManager administradorDeSensores;
        private Sensor sensorDeProximidad;

        // With the TDSensor setting on and a ThermoDock selected, a reading below MaximumRange
        // counts as an object near the sensor. For example, with a range of 5 and a value of 0,
        // one read command is written per such event.
        public void OnSensorChanged(SensorEvent e)
        {
            if (BrataLio.Service.Configuracion.TDSensor)
            {
                if (!(termometro == null))
                {
                    if (termometro.Tipo == TermometroModel.T_THERMODOCK)
                    {
                        if (e.Values[0] < this.sensorDeProximidad.MaximumRange)
                        {
                            string hexadecimalLeerTemperatura = "F00400010003F4EA";
                            // Each pair of hex characters becomes one byte, so the 16-character
                            // command yields 8 bytes; ActivarLecturaThermoDoc builds the same
                            // bytes.
                            byte[] data = Enumerable.Range(0, hexadecimalLeerTemperatura.Length)
                                .Where(x => x % 2 == 0)
                                .Select(x => Convert.ToByte(hexadecimalLeerTemperatura.Substring(x, 2), 16))
                                .ToArray();
                            EscribirDatos(data);
                        }
                    }
                }
            }
        }

        // Accuracy changes are ignored; ISensorEventListener requires this member.
        public void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
        {

        }
        /*
         * FUNCIONES USB
         */

        /*
         * Obtiene el control de terminales dispositivos USB
         */
        internal static Task<IList<Com.Hoho.Android.Usbserial.Driver.IUsbSerialDriver>> EncontrarControladores(UsbManager p_administradorUsb)
        {
            // The probe runs through Task.Run, and the TaskCompletionSource completes the returned
            // task with the driver list, so the awaiting caller does not block.
            TaskCompletionSource<IList<Com.Hoho.Android.Usbserial.Driver.IUsbSerialDriver>> tcs = new TaskCompletionSource<IList<Com.Hoho.Android.Usbserial.Driver.IUsbSerialDriver>>();
            Task.Run(() => { tcs.TrySetResult(Com.Hoho.Android.Usbserial.Driver.UsbSerialProber.DefaultProber.FindAllDrivers(p_administradorUsb)); });
            return tcs.Task;
        }
        /*
         * Obtiene el control de terminales dispositivos USB
        */
        internal static IList<Hoho.Android.UsbSerial.Driver.IUsbSerialDriver> EncontrarControladores2(UsbManager p_administradorUsb)
        {
            // Two vendor/product pairs are added to the default table and mapped to the CDC ACM
            // driver, so those devices match during probing.
            Hoho.Android.UsbSerial.Driver.ProbeTable table = Hoho.Android.UsbSerial.Driver.UsbSerialProber.DefaultProbeTable;
            table.AddProduct(0x1b4f, 0x0008, typeof(Hoho.Android.UsbSerial.Driver.CdcAcmSerialDriver));
            table.AddProduct(0x09d8, 0x0420, typeof(Hoho.Android.UsbSerial.Driver.CdcAcmSerialDriver));

            var prober = new Hoho.Android.UsbSerial.Driver.UsbSerialProber(table);

            return prober.FindAllDrivers(p_administradorUsb);
        }

        /*
         * Realiza la escritura de datos en el termómetro SICAM
         */
        private bool EscribirDatos(byte[] data)
        {
            // Each Write waits up to WRITE_WAIT_MILLIS (100 ms). False is returned only when a
            // write throws, including on a port that is still null.
            try
            {
                // ThermoDock (type 4) is opened on puertoSerialUsb2; puertoSerialUsb is set only in
                // the type-3 branch, and while it is null the exception is caught as a failure.
                if (termometro != null && termometro.Tipo == TermometroModel.T_THERMODOCK)
                    puertoSerialUsb2.Write(data, WRITE_WAIT_MILLIS);
                else if (puertoSerialUsb.IsOpen)
                    puertoSerialUsb.Write(data, WRITE_WAIT_MILLIS);
                return true;
            }
            catch (System.Exception e)
            {
                return false;
            }
        }

        // EstablecerTramaDeBytes takes the bytes and returns an error text, where "0" means none;
        // ProcesarTrama reports whether a frame should be acted on. On success the temperature is
        // sent as a string, and on error an empty string is sent first so listeners can clear,
        // then the error is shown.
        private void LeerDatosRecibidos(byte[] data)
        {
            string sError = termometro.EstablecerTramaDeBytes(data);
            if (termometro.ProcesarTrama)
            {
                if (sError == "0")
                    MessagingCenter.Send(termometro.Temperatura.ToString(), "TemperaturaLeida");
                else
                {
                    MessagingCenter.Send("", "TemperaturaLeida");
                    RunOnUiThread(() =>
                    {
                        new Android.App.AlertDialog.Builder(this).SetTitle("Error").SetMessage(sError)
                            .SetPositiveButton("Entendido", (senderAlert, args) => { return; }).Show();
                    });
                }
            }
        }

        // Sends the read-temperature command to the thermometer. If the write fails,
        // "BotonProbarClick" is raised to reopen the port and the user is asked to retry.
        private bool ActivarLecturaThermoDoc()
        {
            try
            {
                string hexadecimalLeerTemperatura = "F00400010003F4EA";
                byte[] data = Enumerable.Range(0, hexadecimalLeerTemperatura.Length)
                        .Where(x => x % 2 == 0)
                        .Select(x => Convert.ToByte(hexadecimalLeerTemperatura.Substring(x, 2), 16))
                        .ToArray();
                bool bOk = EscribirDatos(data);
                if (!bOk)
                {
                    // A new Button is sent because the "BotonProbarClick" subscription is typed on
                    // Button; senders of another type would not reach it.
                    MessagingCenter.Send(new Button(), "BotonProbarClick");
                    MessagingCenter.Send("Se reinicializó el dispositivo. Favor de intentar de nuevo.", "IntentarDeNuevo");
                }

                return bOk;
            }
            catch
            {
                return false;
            }
        }

        /**
         * Metodos implementados de ICloseApplication
         */
        public void closeApplication()
        {
            // Finishes the activity that Forms.Context refers to, which ends the app's UI.
            Activity activity = (Activity)Xamarin.Forms.Forms.Context;
            activity.Finish();
        }

        /// <summary>
        /// Buffer
        /// </summary>
        byte[] bAnt = new byte[0];
        // Accumulation state for OnNewData: bAnt holds bytes carried over from earlier chunks, and
        // BufferActivo says whether chunks are being collected into one frame.
        bool BufferActivo = false;

        // Total is always the carried bytes plus the new chunk. While BufferActivo is on, Total is
        // carried forward and grows; otherwise only the latest chunk is kept. Markers are searched
        // only in the new chunk: "T Object" starts collecting, and "weak" or "cfg.mode" ends the
        // frame. Example: chunk 1 contains "T Object", so collecting starts; chunk 2 contains
        // "weak", so chunks 1+2 go to LeerDatosRecibidos.
        public void OnNewData(byte[] p0)
        {
            byte[] Total = new byte[bAnt.Length + p0.Length];
            Buffer.BlockCopy(bAnt, 0, Total, 0, bAnt.Length);
            Buffer.BlockCopy(p0, 0, Total, bAnt.Length, p0.Length);

            string verificador = Encoding.UTF8.GetString(p0);

            if (verificador.Contains("T Object"))
                BufferActivo = true;

            if (BufferActivo)
                bAnt = Total;
            else
                bAnt = p0;

            if (verificador.Contains("weak") || verificador.Contains("cfg.mode"))
            {
                BufferActivo = false;
                // The buffer is reset before the next frame; the lambda captured Total, so the
                // bytes passed to LeerDatosRecibidos stay intact.
                bAnt = null;
                bAnt = new byte[0];
                RunOnUiThread(() =>
                {
                    LeerDatosRecibidos(Total);
                    string data = Encoding.UTF8.GetString(Total);
                });
            }
        }

        // Errors from the Com.Hoho read loop are ignored, so a broken connection shows no message
        // here.
        public void OnRunError(Java.Lang.Exception p0)
        {

        }
    }
}
