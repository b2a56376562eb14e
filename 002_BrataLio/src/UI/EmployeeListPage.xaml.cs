/*
 * Loads the list of AlumnoARecoger items for the current school, taken from the global state's
 * server token payload, and exposes it through DatosModulo. The page becomes its own binding
 * context once the load completes.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrataLio.Core;

namespace BrataLio.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeListPage : ContentPage
    {
        public EmployeeListPage ()
        {
            InitializeComponent ();
            var employees = new ObservableCollection<Employee>
            {

            };

            // The load starts without being awaited, so the constructor returns before DatosModulo
            // is filled.
            CargaAlumnos();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }

        public async Task CargaAlumnos()
        {
            DatosModulo = await DatosCuentaHelper.ListaAlumnosRecoger(VariablesGlobales.State.DatosActuales, VariablesGlobales.State.DatosGen.TokenServer.Payload.colegio, false);


            // This is set only after the await returns, so the bindings first resolve against the
            // loaded list.
            this.BindingContext = this;
        }

        ObservableCollection<AlumnoARecoger> _DatosModulo;
        public ObservableCollection<AlumnoARecoger> DatosModulo
        {
            get { return _DatosModulo; }
            // OnPropertyChanged with no argument reports this property's name, so bound views
            // refresh when the list is replaced.
            set { _DatosModulo = value; OnPropertyChanged(); }
        }
    }

    public class Employee
    {
        public string DisplayName { get; set; }
    }
}
