/*
 * Shows a student and a guardian side by side, with names, photos and tappable phone numbers
 * loaded from the server for the IDs passed to the constructor. The constructor copies the IDs,
 * binds one-row placeholder phone lists, then starts inicializaDatos without awaiting it. That
 * method runs ObtenDatosPersona, which fetches the people, stores their photos, fills the name,
 * photo and phone state and queues control updates, and then binds an anonymous object for the
 * XAML. Phones are shown twice: as ListView rows whose text is parsed for the number when
 * selected, and as generated labels whose index is read back from MinimumHeightRequest when
 * tapped. Both paths end in Llamar, which dials only on phone-sized devices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BrataLio.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrataLio.UI;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ResourceAPI.Entidades;
using BrataLio.ViewModel;
using BrataLio.Lenguaje;
namespace BrataLio.UI
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Entregar_det : ContentPage
    {
        /// <summary>
        /// Photo paths from ObtenFoto for the people at index 0 and index 1. They stay null until
        /// ObtenDatosPersona succeeds and are then bound as FotoPath and RutFotoTutor.
        /// </summary>
        public string RutaFotoAlumno;
        public string RutaFotoTutor;
        /// <summary>
        /// The IDs given to the constructor, kept in the order the server query receives them.
        /// </summary>
        public string[] Personas;
        /// <summary>
        /// Surnames and given name of the first person in the server list, with the second person's
        /// below. They are copied into the binding object only after loading succeeds.
        /// </summary>
        public string AAPaterno, AAMaterno, ANombre;

        public string TAPaterno, TAMaterno, TNombre;
        /// <summary>
        /// List copy of Personas that is handed to the query builder.
        /// </summary>
        List<string> IDsPersonas;
        /// <summary>
        /// Server result, which stays null when the fetch reports an error.
        /// </summary>
        List<PersonaVPT> ListaDePersonas=null;
        /// <summary>
        /// Detalle must not be null, because GeneraListaPersonas reads its Length. Each phone
        /// ListView gets a one-row placeholder source before any data arrives.
        /// </summary>
        public Entregar_det(string[] Detalle)
        {
            InitializeComponent();
            this.Title = "Alumno y Tutor";

            laAluTels.Text = AppIdioma.Telefonos;
            laTutTels.Text = AppIdioma.Telefonos;
            
            Personas = Detalle;
            GeneraListaPersonas();
            Telefonos_alu = LlenaLista_DAlu(); gvAlumno.ItemsSource = Telefonos_alu;
            Telefonos_tutor = LlenaLista_DTutor(); gvTutor.ItemsSource = Telefonos_tutor;

            // Not awaited, so the constructor returns while the fetch is still running and the
            // page shows placeholders until the binding object is set.
            inicializaDatos();
            // Fixed size for the two expand buttons whose icons VerLvAlumnos and VerLvTutor2 swap.
            btnTelAlumnos.HeightRequest = 40; btnTelAlumnos.WidthRequest = 60;
            btnTelTutor.HeightRequest = 40; btnTelTutor.WidthRequest = 60;
        }
        /// <summary>
        /// async void so the constructor can start it. Any exception from ObtenDatosPersona becomes
        /// false, including a non-numeric ID rejected by Convert.ToInt32 inside ObtenFoto. The
        /// loading dialog is hidden on both outcomes.
        /// </summary>
        public async void inicializaDatos()
        {
            // Se va generar el query con el id del las personas

            UserDialogs.Instance.ShowLoading(AppIdioma.Cargando);
            bool obtenido = false;
            try
            {
                obtenido = await ObtenDatosPersona();
            }
            catch (Exception)
            {
                obtenido = false;
            }
            if(obtenido==true)
            {
                // The anonymous object's property names are what the XAML bindings look up. On
                // failure the BindingContext is left as it was.
                Device.BeginInvokeOnMainThread(() =>
                {
                    BindingContext = new
                    {
                        FotoPath= RutaFotoAlumno,RutFotoTutor = RutaFotoTutor,
                        AlumnoApePat = AAPaterno, AlumnoApeMat = AAMaterno, AlumnoNombre = ANombre,
                        TutorApePat = TAPaterno,TutorApeMat = TAMaterno,TutorNombre =TNombre
                    };
                });                
            }
            UserDialogs.Instance.HideLoading();
        }
        /// <summary>
        /// Copies Personas element by element into IDsPersonas, keeping order and duplicates.
        /// </summary>
        public void GeneraListaPersonas(){
            IDsPersonas = new List<string>(); 
            for (int a = 0; a < Personas.Length; a++) {
                String id = Personas[a];
                IDsPersonas.Add(id);
            }
        }
        public async Task<bool> ObtenDatosPersona(){            
            // The query combines the school value from the current token with every requested ID.
            Dictionary<string, dynamic> query = await DatosCuentaHelper.ObtenParametrosBusquedaPersonas(VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, IDsPersonas);
            RecipienteGenerico<List<PersonaVPT>> recipiente = await ServidorRecursos.ObtenPersonasAsync(VariablesGlobales.State.DatosGen.TokenServer, query);
            if (recipiente.SinError == true) //Si se obtuvieron los datos del alumno-tutor
            {
                ListaDePersonas = recipiente.Data;
                if (ListaDePersonas != null)
                {
                    foreach (PersonaVPT Persona in ListaDePersonas)
                    {
                        //Guarda foto
                        Archivo ArFoto = new Archivo();
                        ArFoto.Nombre = Persona.Id + ".jpg";
                        ArFoto.Data = Persona.Foto;
                        // A photo is written to the Personas folder only when no file exists yet
                        // for the path ObtenFoto returns and the server sent photo bytes. An
                        // existing file is not overwritten here.
                        if (await Utils.ExisteArchivo(ObtenFoto(Persona.Id), VariablesGlobales.State.DatosGen.CuentaActual) == false)//Si no exiten los datos
                        {
                            if (ArFoto.Data != null)
                            {
                                await Utils.GuardarArchivoBinario(ArFoto, VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, "Personas");
                            }
                        }
                    }
                }

                // Font size for the generated phone labels. Platforms not listed keep whatever
                // value sizeLetra already holds.
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        sizeLetra = NamedSize.Small;
                        break;
                    case Device.iOS:
                        sizeLetra = NamedSize.Medium;
                        break;
                    case Device.UWP:
                        sizeLetra = NamedSize.Medium;
                        break;
                    default:
                        break;
                }
                // Index 0 is taken as the student and index 1 as the guardian; the list must hold
                // at least two people in that order, otherwise no data is loaded.
                if (ListaDePersonas == null || ListaDePersonas.Count < 2)
                {
                    return false;
                }
                AAPaterno = ListaDePersonas[0].ApPaterno;
                AAMaterno = ListaDePersonas[0].ApMaterno;
                ANombre = ListaDePersonas[0].Nombre;
                RutaFotoAlumno = ObtenFoto(ListaDePersonas[0].Id);

                TAPaterno = ListaDePersonas[1].ApPaterno;
                TAMaterno = ListaDePersonas[1].ApMaterno;
                TNombre = ListaDePersonas[1].Nombre;
                RutaFotoTutor = ObtenFoto(ListaDePersonas[1].Id);


                // Se llenan los telefonos
                Telefonos_alu = LlenaLista_Alu(ListaDePersonas[0]); TelefonosAlumno(ListaDePersonas[0], sizeLetra);
                Telefonos_tutor = LlenaLista_Tutor(ListaDePersonas[1]); TelefonosTutor(ListaDePersonas[1], sizeLetra);

                gvAlumno.ItemsSource = Telefonos_alu;

                // Icon paths differ by platform: outside iOS the image is under Recursos/, while
                // on iOS it is named directly.
                if (!Device.RuntimePlatform.Equals(Device.iOS))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        btnTelAlumnos.ImageSource = "Recursos/collapsed_negro.png";
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        btnTelAlumnos.ImageSource = "collapsed_negro.png";
                    });
                }
                gvAlumno.HeightRequest = 120;
                // With zero phones the "no phones" label shows and the header and list hide; with
                // one or more it is the reverse. For example, two phones give Count 2, so the list
                // is visible.
                Device.BeginInvokeOnMainThread(() =>
                {
                    laAlSinTelefonos.Text = AppIdioma.NoHayTelefonos;
                    laAlSinTelefonos.IsVisible = (Telefonos_alu.Count == 0);
                    laAluTels.IsVisible = (Telefonos_alu.Count > 0);
                    gvAlumno.IsVisible = (Telefonos_alu.Count > 0);
                    gvTutor.ItemsSource = Telefonos_tutor;
                });

                if (!Device.RuntimePlatform.Equals(Device.iOS))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        btnTelTutor.ImageSource = "Recursos/collapsed_negro.png";
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        btnTelTutor.ImageSource = "collapsed_negro.png";
                    });
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    gvTutor.HeightRequest = 120;
                    laTutSinTelefonos.Text = AppIdioma.NoHayTelefonos;
                    laTutSinTelefonos.IsVisible = (Telefonos_tutor.Count == 0);
                    laTutTels.IsVisible = (Telefonos_tutor.Count > 0);
                    gvTutor.IsVisible = (Telefonos_tutor.Count > 0);
                });
                // True once both people are copied and every control update is queued. The queued
                // blocks may still be pending when inicializaDatos receives this value.
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns the stored photo path for a numeric person ID, or a bundled default image when
        /// Utils.ObtenFoto gives null. Convert.ToInt32 throws for a non-numeric ID. The async
        /// lookup runs on a pool thread, and the caller waits on Result until it finishes. The
        /// default image gets the Recursos/ prefix on UWP only.
        /// </summary>
        public string ObtenFoto(string ID) {
            string rutaFoto = "";
            rutaFoto = "cuentasusuario.png";
            Int32 IdPersona = Convert.ToInt32(ID);
            string rutaFotoG = System.Threading.Tasks.Task.Run(async () => {
                return await Utils.ObtenFoto(IdPersona, VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio);
            }).Result;
            if (rutaFotoG != null)
            {
                rutaFoto = rutaFotoG;
            }
            else
            {
                if(Device.RuntimePlatform.Equals(Device.UWP))
                    rutaFoto = "Recursos/cuentasusuario.png";
                else
                    rutaFoto = "cuentasusuario.png";
            }
            return rutaFoto;
        }

        /// <summary>
        /// Row sources for the two phone ListViews. The constructor installs one-row placeholders,
        /// and ObtenDatosPersona replaces them with the fetched phones.
        /// </summary>
        ObservableCollection<_Personas> Telefonos_alu, Telefonos_tutor;
        /// <summary>
        /// Builds one row per phone. IdPosicion is the phone's index in Telefonos, and a null
        /// Telefonos gives an empty list.
        /// </summary>
        private ObservableCollection<_Personas> LlenaLista_Alu(PersonaVPT Alumno)
        {
            ObservableCollection<_Personas> _Lista = new ObservableCollection<_Personas>();
            string TextoColor = "#1E88E5";


            // The null check sits in the loop condition, so it is tested on every pass. Each Name
            // uses the "Tipo: Numero" format that gvAlumno_ItemSelected splits at the first colon.
            for (int a = 0; Alumno.Telefonos != null && a < Alumno.Telefonos.Count; a++)
            {
                _Lista.Add(new _Personas { Name = Alumno.Telefonos[a].Tipo + ": " + Alumno.Telefonos[a].Numero, IdGrupo = 1, IdPosicion = a, TextoColorAccion = TextoColor });
            }


            return _Lista;
        }
        /// <summary>
        /// One row with an empty Name. Selecting it parses to an empty number, which Llamar
        /// ignores.
        /// </summary>
        private ObservableCollection<_Personas> LlenaLista_DAlu()
        {
            ObservableCollection<_Personas> _Lista = new ObservableCollection<_Personas>();
            string TextoColor = "#1E88E5";
            _Lista.Add(new _Personas { Name = "", IdGrupo = 1, IdPosicion = 0, TextoColorAccion = TextoColor });

            return _Lista;
        }
        /// <summary>
        /// Same rows as LlenaLista_Alu, built from the second person's phones. Each row keeps its
        /// index within that person's list and the same IdGrupo of 1.
        /// </summary>
        private ObservableCollection<_Personas> LlenaLista_Tutor(PersonaVPT Tutor)
        {
            ObservableCollection<_Personas> _Lista = new ObservableCollection<_Personas>();
            string TextoColor = "#1E88E5";


            for (int a = 0; Tutor.Telefonos != null && a < Tutor.Telefonos.Count; a++)
            {
                _Lista.Add(new _Personas { Name = Tutor.Telefonos[a].Tipo + ": " + Tutor.Telefonos[a].Numero, IdGrupo = 1, IdPosicion = a, TextoColorAccion = TextoColor });
            }


            return _Lista;
        }
        /// <summary>
        /// Placeholder like LlenaLista_DAlu, differing only in IdPosicion 1.
        /// </summary>
        private ObservableCollection<_Personas> LlenaLista_DTutor()
        {
            ObservableCollection<_Personas> _Lista = new ObservableCollection<_Personas>();
            string TextoColor = "#1E88E5";
            _Lista.Add(new _Personas { Name = "", IdGrupo = 1, IdPosicion = 1, TextoColorAccion = TextoColor });

            return _Lista;
        }
        /// <summary>
        /// Dials the number taken from the row text after the first colon. For "Casa: 5551234",
        /// IndexOf gives 4, Ini becomes 5, and the substring is " 5551234" with its leading space.
        /// A Name without a colon gives Ini 0 and the whole text, so the empty placeholder yields
        /// an empty string.
        /// </summary>
        private void gvAlumno_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var lst = sender as ListView;
            // Clearing SelectedItem at the end raises this event again with no selection, and this
            // return ends that second call.
            if (lst.SelectedItem == null) return;

            _Personas _DatosPersonas = e.SelectedItem as _Personas;

            int Ini, Fin;

            Ini = _DatosPersonas.Name.IndexOf(":") + 1;
            Fin = _DatosPersonas.Name.Length;


            string _Tel = _DatosPersonas.Name.Substring(Ini, Fin - Ini);

            Llamar(_Tel);

            //limpiar seleccion
            lst.SelectedItem = null;
        }
        /// <summary>
        /// Same parsing and dialing as gvAlumno_ItemSelected, applied to the second person's list.
        /// </summary>
        private void gvTutor_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var lst = sender as ListView;
            if (lst.SelectedItem == null) return;

            _Personas _DatosPersonas = e.SelectedItem as _Personas;

            int Ini, Fin;

            Ini = _DatosPersonas.Name.IndexOf(":") + 1;
            Fin = _DatosPersonas.Name.Length;

            string _Tel = _DatosPersonas.Name.Substring(Ini, Fin - Ini);

            Llamar(_Tel);

            //limpiar seleccion
            lst.SelectedItem = null;
        }
        /// <summary>
        /// Toggles lvTelAlumnos. When the list opens, the expanded icon uses the Recursos/ prefix
        /// outside iOS and the bare name on iOS.
        /// </summary>
        public void VerLvAlumnos(Object Sender, EventArgs args)
        {
            if (lvTelAlumnos.IsVisible == true) {
                Device.BeginInvokeOnMainThread(() =>
                {
                    lvTelAlumnos.IsVisible = false;                    
                    if (!Device.RuntimePlatform.Equals(Device.iOS))
                    {
                        btnTelAlumnos.ImageSource = "Recursos/collapsed_negro.png";
                    }
                    else
                    {
                        btnTelAlumnos.ImageSource = "Recursos/collapsed_negro.png";
                    }
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    lvTelAlumnos.IsVisible = true;                    
                    if (!Device.RuntimePlatform.Equals(Device.iOS))
                    {
                        btnTelAlumnos.ImageSource = "Recursos/expanded_negro.png";
                        
                    }
                    else
                    {
                        btnTelAlumnos.ImageSource = "expanded_negro.png";
                        
                    }
                });
                
            }
        }
        /// <summary>
        /// Same toggle for lvTelTutor and btnTelTutor.
        /// </summary>
        public void VerLvTutor2(Object Sender, EventArgs args)
        {
            if (lvTelTutor.IsVisible == true)
            {

                Device.BeginInvokeOnMainThread(() =>
                {
                    lvTelTutor.IsVisible = false;
                    if (!Device.RuntimePlatform.Equals(Device.iOS))
                        btnTelTutor.ImageSource = "Recursos/collapsed_negro.png";
                    else
                        btnTelTutor.ImageSource = "Recursos/collapsed_negro.png";
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    lvTelTutor.IsVisible = true;
                    if (!Device.RuntimePlatform.Equals(Device.iOS))
                        btnTelTutor.ImageSource = "Recursos/expanded_negro.png";
                    else
                        btnTelTutor.ImageSource = "expanded_negro.png";
                });
            }
        }
        /// <summary>
        /// async void with no awaits, so it runs to completion synchronously. Tablets and desktops
        /// only get a toast. An empty string or the literal "Telefonos" is ignored. Any other text
        /// goes to the dialer as given, leading space included, and only when the device reports
        /// that it can place a call.
        /// </summary>
        async void Llamar(string TelefonoALLamar)
        {
            if (Device.Idiom.Equals(TargetIdiom.Tablet) || Device.Idiom.Equals(TargetIdiom.Desktop))
            {
                UserDialogs.Instance.Toast("Funcionalidad no disponible en este dispositivo");
                return;
            }
            if (!TelefonoALLamar.Equals("") && !TelefonoALLamar.Equals("Telefonos"))
            {
                var phoneCallTask = Plugin.Messaging.CrossMessaging.Current.PhoneDialer;
                if (phoneCallTask.CanMakePhoneCall)
                {
                    phoneCallTask.MakePhoneCall(TelefonoALLamar);//Numero, Nombre, (Confirmar)
                }
            }
        }

        /// <summary>
        /// Scratch references reused by every queued label block. Each block overwrites them, so
        /// after loading they point at the last label, divider and stack built.
        /// </summary>
        Label lblTexto;
        BoxView boxview;
        /// <summary>
        /// People whose Telefonos lists the tap handlers index into. They are set before any label
        /// block is queued.
        /// </summary>
        PersonaVPT DatosAlumno, DatosTutor;
        /// <summary>
        /// Label counters, reset to 0 on each load. Each is incremented inside a queued block right
        /// after that block's label stores the current value.
        /// </summary>
        int idPosicionTutor, idPosicion;
        StackLayout stll;
        NamedSize sizeLetra;
        /// <summary>
        /// Queues visibility changes in sequence. First it hides the phone stack and shows the "no
        /// phones" label, then reverses that when Telefonos exists, then switches back when the
        /// list is empty, and the last queued change is the one that remains. A null Alumno leaves
        /// only the first change. Labels are appended to stllTelefonosAlumno without clearing it
        /// first.
        /// </summary>
        private void TelefonosAlumno(PersonaVPT Alumno, NamedSize size)
        {
            DatosAlumno = Alumno;
            idPosicion=0;
            Device.BeginInvokeOnMainThread(() =>
            {
                stllTelefonosAlumno.IsVisible = false;
                lbllSTelefonoAlumno.IsVisible = true;
            });
            if (Alumno!=null && Alumno.Telefonos != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    stllTelefonosAlumno.IsVisible = true;
                    lbllSTelefonoAlumno.IsVisible = false;
                });
                
                if (Alumno.Telefonos.Count == 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        stllTelefonosAlumno.IsVisible = false;
                        lbllSTelefonoAlumno.IsVisible = true;
                    });
                }

                foreach (var tel in Alumno.Telefonos)
                {
                    
                    // Each label stores its position in MinimumHeightRequest, and
                    // Accion_telefonosAlumno reads it back as the index; for example, the third
                    // phone's label holds 2. Each foreach pass captures its own tel, so every
                    // block shows its own phone.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lblTexto = new Label();
                        lblTexto.TextColor = Color.FromHex("#3e9ce0");
                        lblTexto.FontSize = Device.GetNamedSize(size, typeof(Label));
                        lblTexto.Margin = new Thickness(10, 0, 0, 0);
                        lblTexto.Text = tel.Tipo + ": " + tel.Numero;
                        lblTexto.MinimumHeightRequest = idPosicion;
                        var Press_TelefonoAlumno = new TapGestureRecognizer();
                        Press_TelefonoAlumno.Tapped += Accion_telefonosAlumno;
                        lblTexto.GestureRecognizers.Add(Press_TelefonoAlumno);

                        // Thin divider under each number, grouped with its label in a vertical
                        // stack of its own.
                        boxview = new BoxView();
                        boxview.Color = Color.FromHex("#3787c4");
                        boxview.HeightRequest = 0.5;
                        boxview.WidthRequest = 1;
                        boxview.Margin = new Thickness(10, 0, 0, 0);

                        stll = new StackLayout();
                        stll.Orientation = StackOrientation.Vertical;
                        stll.HorizontalOptions = LayoutOptions.Start;
                        stll.Spacing = 0;
                        stll.Children.Add(lblTexto);
                        stll.Children.Add(boxview);
                        stllTelefonosAlumno.Children.Add(stll);
                        idPosicion++;
                        
                    });
                }
            }
        }
        /// <summary>
        /// Same as TelefonosAlumno, for the second person. It appends to stllTelefonosTutor and
        /// counts with idPosicionTutor.
        /// </summary>
        private void TelefonosTutor(PersonaVPT Tutor, NamedSize size)
        {
            DatosTutor = Tutor;
            idPosicionTutor = 0;
            Device.BeginInvokeOnMainThread(() =>
            {
                stllTelefonosTutor.IsVisible = false;
                lbllSTelefonoTutor.IsVisible = true;
            });

            if (Tutor !=null && Tutor.Telefonos != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    stllTelefonosTutor.IsVisible = true;
                    lbllSTelefonoTutor.IsVisible = false;
                });
                
                if (Tutor.Telefonos.Count == 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        stllTelefonosTutor.IsVisible = false;
                        lbllSTelefonoTutor.IsVisible = true;
                    });
                }
                foreach (var tel in Tutor.Telefonos)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lblTexto = new Label();
                        lblTexto.TextColor = Color.FromHex("#3e9ce0");
                        lblTexto.FontSize = Device.GetNamedSize(size, typeof(Label));
                        lblTexto.Margin = new Thickness(10, 0, 0, 0);
                        lblTexto.Text = tel.Tipo + ": " + tel.Numero;
                        lblTexto.MinimumHeightRequest = idPosicionTutor;
                        var Press_Llamar = new TapGestureRecognizer();
                        Press_Llamar.Tapped += Accion_telefonosTutor;
                        lblTexto.GestureRecognizers.Add(Press_Llamar);

                        boxview = new BoxView();
                        boxview.Color = Color.FromHex("#3787c4");
                        boxview.HeightRequest = 0.5;
                        boxview.WidthRequest = 1;
                        boxview.Margin = new Thickness(10, 0, 0, 0);

                        stll = new StackLayout();
                        stll.Orientation = StackOrientation.Vertical;
                        stll.HorizontalOptions = LayoutOptions.Start;
                        stll.Spacing = 0;
                        stll.Children.Add(lblTexto);
                        stll.Children.Add(boxview);
                        
                        stllTelefonosTutor.Children.Add(stll);
                        idPosicionTutor++;
                    });
                }
            }
        }
        /// <summary>
        /// Turns the tapped label's MinimumHeightRequest back into an index, so 2.0 becomes 2. It
        /// dials Numero alone, without the Tipo prefix shown on the label.
        /// </summary>
        void Accion_telefonosAlumno(object sender, EventArgs e)
        {
            Int32 id = Convert.ToInt32((sender as Label).MinimumHeightRequest);
            Llamar(DatosAlumno.Telefonos[id].Numero);
        }
        /// <summary>
        /// Same lookup, against DatosTutor's phones.
        /// </summary>
        void Accion_telefonosTutor(object sender, EventArgs e)
        {
            Int32 id = Convert.ToInt32((sender as Label).MinimumHeightRequest);
            Llamar(DatosTutor.Telefonos[id].Numero);
        }
    }
}
