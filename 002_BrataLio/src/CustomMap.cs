/*
 * Extends the Xamarin.Forms map with pin lists, polygon lists, an active-tab name and two two-way
 * bindable flags, and defines a holder for one polygon's coordinates. The constructor starts both
 * polygon lists empty and sets the active tab to "btAlumnos". CustomPins stays null until a caller
 * assigns it.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace BrataLio
{
    public class CustomMap : Map
    {
        public List<CustomPin> CustomPins { get; set; }
        public List<MapaGeocercas> Geocercas { get; set; }
        public List<MapaGeocercas> Perimetros { get; set; }
        public string PestanaActivada { get; set; }


        /// <summary>
        /// Registered as two-way, so a value set on the control side also flows back to the bound
        /// source. It defaults to false.
        /// </summary>
        public static readonly BindableProperty MiMapaProperty =
        BindableProperty.Create("MiMapa", typeof(bool), typeof(CustomMap), default(bool), BindingMode.TwoWay);
 
        public bool MiMapa
        {
            get { return (bool) GetValue(MiMapaProperty); }
            set { SetValue(MiMapaProperty, value); }
        }

        public static readonly BindableProperty PintaMapaProperty =
        BindableProperty.Create("PintaMapa", typeof(bool), typeof(CustomMap), default(bool), BindingMode.TwoWay);

        public bool PintaMapa
        {
            get { return (bool)GetValue(PintaMapaProperty); }
            set { SetValue(PintaMapaProperty, value); }
        }

        public bool MapaActivado { get; set; }

        public CustomMap()
        { 
            Geocercas = new List<MapaGeocercas>();
            Perimetros = new List<MapaGeocercas>();
            PestanaActivada = "btAlumnos";
        }
    }

    public class MapaGeocercas
    {
        public List<Position> ShapeCoordinates { get; set; }
        /// <summary>
        /// Stores the caller's list reference itself, so later changes to that list show through
        /// ShapeCoordinates.
        /// </summary>
        public MapaGeocercas(List<Position> MisPuntos)
        {
            ShapeCoordinates = MisPuntos;
        }
    }
}
