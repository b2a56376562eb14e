// Stands in for Xamarin.Android's Java.Lang and Java.IO bindings: the base of every Android object
// and the Java exceptions that 003 catches or receives.
namespace Java.Lang
{
    public class Object : System.IDisposable
    {
        public void Dispose() { }
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string mensaje) : base(mensaje) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string mensaje) : base(mensaje) { }
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string mensaje) : base(mensaje) { }
    }
}
