// Stands in for the two USB-serial bindings 003 uses: the Java library's binding
// (Com.Hoho.Android.Usbserial.Driver/.Util) and the C# port (Hoho.Android.UsbSerial.Driver/
// .Extensions). Their probers find the devices in Telefono.DispositivosUsb (the Java one every
// attached device, the C# one those in its probe table); a port's writes go to
// Telefono.EscriturasUsb and Telefono.RecibeUsb delivers the device's data to the listener (Java) or
// DataReceived (C#) of the port that last started reading from that device (it claims the device).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Hardware.Usb;
using Stubs.Anfitrion;

namespace Com.Hoho.Android.Usbserial.Driver
{
    public interface IUsbSerialDriver
    {
        UsbDevice Device { get; }
        IList<IUsbSerialPort> Ports { get; }
    }

    public interface IUsbSerialPort
    {
        bool IsOpen { get; }
        IUsbSerialDriver Driver { get; }
        void Open(UsbDeviceConnection connection);
        void SetParameters(int baudRate, int dataBits, int stopBits, int parity);
        void SetBreak(bool value);
        void Write(byte[] src, int timeout);
    }

    public class UsbSerialProber
    {
        public static UsbSerialProber DefaultProber { get; } = new UsbSerialProber();
        readonly Dictionary<string, IUsbSerialDriver> controladores = new Dictionary<string, IUsbSerialDriver>();

        public IList<IUsbSerialDriver> FindAllDrivers(UsbManager usbManager)
        {
            // Every attached device gets a driver with one port here, while the library's default
            // prober returns drivers only for devices it recognises.
            lock (controladores)
                return usbManager.DeviceList.Values.Select(d => controladores.TryGetValue(d.DeviceName, out var c) ? c : controladores[d.DeviceName] = new Controlador(d)).ToList();
        }

        sealed class Controlador : IUsbSerialDriver
        {
            public Controlador(UsbDevice device) { Device = device; Ports = new List<IUsbSerialPort> { new Puerto(this) }; }
            public UsbDevice Device { get; }
            public IList<IUsbSerialPort> Ports { get; }
        }

        sealed class Puerto : IUsbSerialPort
        {
            public Puerto(IUsbSerialDriver driver) { Driver = driver; }
            public bool IsOpen { get; private set; }
            public IUsbSerialDriver Driver { get; }
            public int Baudios { get; private set; }
            public void Open(UsbDeviceConnection connection)
            {
                if (IsOpen) throw new Java.IO.IOException("Already open");
                IsOpen = connection != null;
            }
            /// <summary>
            /// Only the baud rate is kept and data bits, stop bits and parity are ignored, whereas
            /// the library sends the whole line setting to the chip.
            /// </summary>
            public void SetParameters(int baudRate, int dataBits, int stopBits, int parity) => Baudios = baudRate;
            public void SetBreak(bool value) { }
            public void Write(byte[] src, int timeout)
            {
                if (!IsOpen) throw new Java.IO.IOException("Port not open");
                Telefono.Anota(Telefono.EscriturasUsb, (byte[])src.Clone());
            }
        }
    }
}

namespace Com.Hoho.Android.Usbserial.Util
{
    public class SerialInputOutputManager : Java.Lang.Object
    {
        readonly Driver.IUsbSerialPort puerto;
        readonly IListener escucha;
        public SerialInputOutputManager(Driver.IUsbSerialPort port, IListener listener) { puerto = port; escucha = listener; }

        /// <summary>Empieza a leer: lo que llega al puerto abierto va a OnNewData (fuera del hilo principal).</summary>
        public void Start()
        {
            // No reading thread starts here and OnRunError is never called, whereas the library's
            // manager reads the port on its own thread and reports a failed read to OnRunError.
            lock (Telefono.LectoresUsb) Telefono.LectoresUsb[puerto.Driver.Device.DeviceName] = datos => { if (puerto.IsOpen) escucha.OnNewData(datos); };
        }

        public interface IListener
        {
            void OnNewData(byte[] p0);
            void OnRunError(Java.Lang.Exception p0);
        }
    }
}

namespace Hoho.Android.UsbSerial.Driver
{
    public interface IUsbSerialDriver
    {
        IList<UsbSerialPort> Ports { get; }
        UsbDevice Device { get; }
    }

    public abstract class UsbSerialPort
    {
        internal bool Abierto;
        public abstract IUsbSerialDriver Driver { get; }
        public int Write(byte[] src, int timeoutMillis)
        {
            if (!Abierto) throw new Java.IO.IOException("Port not open");
            Telefono.Anota(Telefono.EscriturasUsb, (byte[])src.Clone());
            return src.Length;
        }
    }

    public class ProbeTable
    {
        internal readonly Dictionary<(int, int), Type> Productos = new Dictionary<(int, int), Type>();
        public ProbeTable AddProduct(int vendorId, int productId, Type driverType) { lock (Productos) Productos[(vendorId, productId)] = driverType; return this; }
    }

    public class UsbSerialProber
    {
        /// <summary>La tabla de la biblioteca trae chips conocidos; aquí sólo lo que la app agrega.</summary>
        public static ProbeTable DefaultProbeTable { get; } = new ProbeTable();
        static readonly Dictionary<string, IUsbSerialDriver> controladores = new Dictionary<string, IUsbSerialDriver>();
        readonly ProbeTable tabla;
        public UsbSerialProber(ProbeTable probeTable) { tabla = probeTable; }

        public IList<IUsbSerialDriver> FindAllDrivers(UsbManager usbManager)
        {
            // The driver type stored with each product is ignored and every match becomes a
            // CdcAcmSerialDriver, whereas the library creates the type the table names.
            lock (controladores)
                return usbManager.DeviceList.Values.Where(d => { lock (tabla.Productos) return tabla.Productos.ContainsKey((d.VendorId, d.ProductId)); })
                    .Select(d => controladores.TryGetValue(d.DeviceName, out var c) ? c : controladores[d.DeviceName] = new CdcAcmSerialDriver(d)).ToList();
        }
    }

    public class CdcAcmSerialDriver : IUsbSerialDriver
    {
        public CdcAcmSerialDriver(UsbDevice device) { Device = device; Ports = new List<UsbSerialPort> { new Puerto(this) }; }
        public IList<UsbSerialPort> Ports { get; }
        public UsbDevice Device { get; }

        sealed class Puerto : UsbSerialPort
        {
            readonly IUsbSerialDriver controlador;
            public Puerto(IUsbSerialDriver driver) { controlador = driver; }
            public override IUsbSerialDriver Driver => controlador;
        }
    }
}

namespace Hoho.Android.UsbSerial.Extensions
{
    public class SerialDataReceivedArgs : EventArgs
    {
        public SerialDataReceivedArgs(byte[] data) { Data = data; }
        public byte[] Data { get; }
    }

    public class SerialInputOutputManager
    {
        readonly Driver.UsbSerialPort puerto;
        public SerialInputOutputManager(Driver.UsbSerialPort port) { puerto = port; }
        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public bool IsOpen { get; private set; }
        public event EventHandler<SerialDataReceivedArgs> DataReceived;

        /// <summary>Abre el puerto del dispositivo y empieza a leer: lo que llega va a DataReceived.</summary>
        public void Open(UsbManager usbManager)
        {
            // BaudRate and DataBits are never applied to the port here, while the library's
            // manager sets them on the port when it opens it.
            if (usbManager.OpenDevice(puerto.Driver.Device) == null) throw new Java.IO.IOException("Failed to open device");
            IsOpen = puerto.Abierto = true;
            lock (Telefono.LectoresUsb) Telefono.LectoresUsb[puerto.Driver.Device.DeviceName] = datos => DataReceived?.Invoke(this, new SerialDataReceivedArgs(datos));
        }
    }

    public static class UsbManagerExtensions
    {
        /// <summary>La persona concede o no el permiso: Telefono.PermisoUsb.</summary>
        public static Task<bool> RequestPermissionAsync(this UsbManager manager, UsbDevice device, Context context) => Task.FromResult(Telefono.PermisoUsb);
    }
}
