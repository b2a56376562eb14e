/*
 * Draws filled polygons and custom-icon markers on the native Google Map behind a Xamarin.Forms
 * CustomMap, and supplies the content of its marker info windows. The native map does not exist
 * when the renderer is built, so the first property change after it appears registers this object
 * as info-window adapter and marker-click listener and creates the polygon list. Later property
 * changes decide whether to clear every polygon and redraw them from the element's Geocercas and
 * Perimetros lists. Markers are matched back to their CustomPin by exact position.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Runtime;
using ResourceAPI.Entidades;
using System;
using System.Collections.Generic;
using BrataLio.Core;
using Xamarin.Forms.Maps.Android;
using Mapas = Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using Android.App;
using Android.Views;
using Android.Widget;
using System.ComponentModel;
using Xamarin.Forms.Maps;

namespace BrataLio.Droid
{
    public class CustomMapRenderer : Xamarin.Forms.Maps.Android.MapRenderer, GoogleMap.IInfoWindowAdapter, GoogleMap.IOnMarkerClickListener
    {
        private List<MapaGeocercas> LasGeocercas { get; set; }
        private List<MapaGeocercas> LasPerimetros { get; set; }
        /// <summary>
        /// Stays false until the first full draw, and picks which property may start a draw: MiMapa
        /// before it, PintaMapa after it.
        /// </summary>
        bool isDrawn;
        /// <summary>
        /// Native polygons from the last draw, kept so the next draw can remove them; null until
        /// the native map has been wired.
        /// </summary>
        List<Android.Gms.Maps.Model.Polygon> polygons;
        /// <summary>
        /// Guards the one-time wiring below so handlers and listeners are not attached again on
        /// every property change.
        /// </summary>
        bool isMapReady = false;
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                // Detaches the click handler from the old element, balancing the subscription made
                // once the native map was ready.
                NativeMap.InfoWindowClick -= OnInfoWindowClick;
            }
        }

        public CustomMapRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // NativeMap can still be null on early property changes, so wiring waits for the first
            // change after it exists.
            if (!isMapReady && NativeMap != null)
            {
                NativeMap.SetInfoWindowAdapter(this);
                NativeMap.InfoWindowClick += OnInfoWindowClick;
                NativeMap.SetOnMarkerClickListener(this);
                polygons = new List<Android.Gms.Maps.Model.Polygon>();
                isMapReady = true;
            }

            // && binds tighter than ||, so this reads as (MiMapa and not yet drawn) or (PintaMapa
            // and already drawn).
            if (e.PropertyName.Equals("MiMapa") && !isDrawn || e.PropertyName.Equals("PintaMapa") && isDrawn)
            {
                // Drawing only happens while PestanaActivada is btMapa; on any other tab the
                // existing polygons stay as they are.
                if (((CustomMap)Element).PestanaActivada.Equals("btMapa"))
                {
                    if (!((CustomMap)Element).MiMapa) return;
                    // A PintaMapa change that sets it to false does not redraw.
                    if (e.PropertyName.Equals("PintaMapa") && !((CustomMap)Element).PintaMapa) return;

                    // Old polygons are removed from the map, their wrappers disposed and the list
                    // emptied before redrawing so the map and list only hold this pass's shapes.
                    if (polygons != null && polygons.Count > 0)
                    {
                        foreach (var poly in polygons)
                        {
                            poly.Remove();
                            poly.Dispose();
                        }
                        polygons.Clear();
                    }

                    //GEOCERCAS
                    LasGeocercas = ((CustomMap)Element).Geocercas;
                    if (LasGeocercas != null && LasGeocercas.Count > 0)
                    {
                        // 0xFF0068FF is larger than int.MaxValue, so it is held as uint and cast;
                        // the unchecked cast keeps the same bits as a negative int, which the
                        // int-taking fill call accepts.
                        uint Colorx = 0xFF0068FF;
                        int valorColor = (int)Colorx;

                        foreach (MapaGeocercas Geocer in LasGeocercas)
                        {
                            PolygonOptions Forma = new PolygonOptions();
                            Forma.InvokeFillColor(valorColor);
                            Forma.InvokeStrokeColor(0x660000FF);
                            Forma.InvokeStrokeWidth(3);

                            // Vertices are added in ShapeCoordinates order, and the map closes the
                            // ring from the last point back to the first.
                            foreach (Xamarin.Forms.Maps.Position punto in Geocer.ShapeCoordinates)
                            {
                                Forma.Add(new LatLng(punto.Latitude, punto.Longitude));
                            }
                            // The returned native polygon is kept so the next redraw can remove
                            // it.
                            polygons.Add(this.NativeMap.AddPolygon(Forma));
                        }
                    }

                    //PERIMETRO
                    LasPerimetros = ((CustomMap)Element).Perimetros;
                    if (LasPerimetros != null && LasPerimetros.Count > 0)
                    {
                        foreach (MapaGeocercas Geocer in LasPerimetros)
                        {
                            PolygonOptions Forma = new PolygonOptions();
                            Forma.InvokeFillColor(0x66F2FF26);
                            Forma.InvokeStrokeColor(0x00838383);
                            Forma.InvokeStrokeWidth(3);

                            foreach (Xamarin.Forms.Maps.Position punto in Geocer.ShapeCoordinates)
                            {
                                Forma.Add(new LatLng(punto.Latitude, punto.Longitude));
                            }
                            polygons.Add(this.NativeMap.AddPolygon(Forma));
                        }
                    }

                    // From here on, only PintaMapa changes can start a redraw.
                    isDrawn = true;
                }
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
        }

        /// <summary>
        /// Builds each marker from the pin's position, Label and Address, then picks the icon by
        /// CustomPin Id: MiAuto and Persona get their own drawables, and any other Id gets the
        /// generic map icon.
        /// </summary>
        protected override MarkerOptions CreateMarker(Xamarin.Forms.Maps.Pin pin)
        {
            var marker = new MarkerOptions();
            marker.SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude));
            marker.SetTitle(pin.Label);
            marker.SetSnippet(pin.Address);

            string id = ((CustomPin)pin).Id;

            if (id.Equals("MiAuto"))
            {
                marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.auto2));
            }
            else if (id.Equals("Persona"))
            {
                marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.persona));
            }
            else
            {
                marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.mapicon));
            }

            return marker;
        }

        private void OnInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
        }

        /// <summary>
        /// Because GetInfoWindow returns null, the map keeps its default window frame and calls
        /// this for the inner content; returning null here falls back to the default content.
        /// </summary>
        public global::Android.Views.View GetInfoContents(Marker marker)
        {

            var inflater = Android.App.Application.Context.GetSystemService("layout_inflater") as global::Android.Views.LayoutInflater;
            if (inflater != null)
            {
                global::Android.Views.View view;
                // Markers with no matching CustomPin get the default content.
                CustomPin customPin = GetCustomPin(marker);
                if (customPin == null)
                {
                    return null;
                }

                view = inflater.Inflate(Resource.Layout.XamarinMapInfoWindow, null);
                TextView infoTextSobreAutoTitle = view.FindViewById<TextView>(Resource.Id.InfoWindowTitle);
                TextView infoTextSobreAutoTitleMessage = view.FindViewById<TextView>(Resource.Id.InfoWindowMessage);
                var infoImage = view.FindViewById<ImageView>(Resource.Id.BaseClientImage);

                if (infoTextSobreAutoTitle != null)
                {
                    infoTextSobreAutoTitle.Text = marker.Title;
                }
                if (infoTextSobreAutoTitleMessage != null)
                {
                    infoTextSobreAutoTitleMessage.Text = marker.Snippet;
                }

                return view;
            }

            return null;
        }

        public global::Android.Views.View GetInfoWindow(Marker marker)
        {
            return null;
        }

        /// <summary>
        /// Returns the first CustomPin whose position equals the marker's exact latitude and
        /// longitude, or null when none does; two pins at the same spot resolve to the first one.
        /// </summary>
        private CustomPin GetCustomPin(Marker annotation)
        {
            var position = new Xamarin.Forms.Maps.Position(annotation.Position.Latitude, annotation.Position.Longitude);
            foreach (var pin in ((CustomMap)Element).CustomPins)
            {
                if (pin.Position == position)
                {
                    return pin;
                }
            }
            return null;
        }

        /// <summary>
        /// Returning true consumes the click, so a Persona pin gets neither the map's default
        /// camera move nor its info window; returning false lets the map handle the click as usual.
        /// </summary>
        public bool OnMarkerClick(Marker marker)
        {
            CustomPin cpin = GetCustomPin(marker);
            if (cpin.Id.Equals("Persona"))
            {
                //No se tiene que MOSTRAR elVENTANA 
                marker.HideInfoWindow();
                return true;
            }
            return false;
        }
    }
}
