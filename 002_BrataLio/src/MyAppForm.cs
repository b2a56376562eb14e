/*
 * Carries the general application data and the current account data as settable properties.
 * Neither constructor does anything else.
 */
using System;

using BrataLio.Core;

namespace BrataLio
{
    public class MyAppForm
    {
        public DatosAplicacion DatosGen { get; set; }
        public ResourceAPI.Entidades.DatosCuentaVPT DatosActuales { get; set; }

		protected MyAppForm(nint handle)
		{
		}

		public MyAppForm()
		{

		}
	}
}
