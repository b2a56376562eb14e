/*
 * Builds the grouped data for a collapsible list. LlenaLista reads up to eight string lists from
 * VariablesGlobales. For each non-empty list it appends a titled _PersonasGrupo holding one
 * _Personas per string, tagged with a fixed group id, its position and a color. Each group is
 * itself an observable collection, so a grouped list can bind to groups and their rows. Expanded
 * and StateIcon let the view toggle a group and swap its arrow image. The static fields numLista
 * and pos are shared by every call and instance and are overwritten as each block runs.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using BrataLio.Core;
using Xamarin.Forms;

namespace BrataLio.ViewModel
{
    /// <summary>
    /// A titled group of _Personas rows that also reports its own expanded state to bindings.
    /// </summary>
    public class _PersonasGrupo : ObservableCollection<_Personas>, INotifyPropertyChanged
    {

        /// <summary>
        /// Backing field for Expanded; it starts false until a constructor sets it.
        /// </summary>
        bool _expanded;
        /// <summary>
        /// Image paths are recomputed on every StateIcon read, so these fields carry nothing
        /// meaningful between reads.
        /// </summary>
        string expandible;
        string colpsado;
        /// <summary>
        /// Scratch values for LlenaLista: numLista is the index in the result of the group being
        /// filled, and pos is the next IdPosicion. Being static, they are shared by all calls and
        /// keep their last values afterwards.
        /// </summary>
        static int numLista,pos;
        public string Title { get; set; }

        /// <summary>
        /// Returns Title alone through string.Format; no item count is appended.
        /// </summary>
        public string TitleWithItemCount
        {
            get { return string.Format("{0}", Title); }
        }

        public bool Expanded
        {
            get { return _expanded; }
            set
            {
                // Notifications fire only on a real change. StateIcon is raised too because its
                // value depends on Expanded, so a bound icon refreshes together with the toggle.
                if (_expanded != value)
                {
                    _expanded = value;
                    OnPropertyChanged("Expanded");
                    OnPropertyChanged("StateIcon");
                }
            }
        }

        public string StateIcon
        {
            get
            {
                // Non-iOS platforms load the images from the Recursos folder, while iOS uses the
                // bare file names. For example, a collapsed group on Android yields
                // Recursos/collapsed_negro.png.
                if (!Xamarin.Forms.Device.RuntimePlatform.Equals("iOS"))
                {
                    expandible = "Recursos/expanded_negro.png";
                    colpsado = "Recursos/collapsed_negro.png";
                }
                else
                {
                    expandible = "expanded_negro.png";
                    colpsado = "collapsed_negro.png";
                }
                if (!Expanded)
                {
                    return colpsado;
                }
                return expandible;
            }
        }

        public int FoodCount { get; set; }

        /// <summary>
        /// Assigning through the Expanded property rather than the field means expanded=true flips
        /// it from the default false and raises both notifications.
        /// </summary>
        public _PersonasGrupo(string title, bool expanded = true)
        {
            Title = title;
            Expanded = expanded;
        }

        public static ObservableCollection<_PersonasGrupo> All { get; set; }

        /// <summary>
        /// Leaves Title null and Expanded false.
        /// </summary>
        public _PersonasGrupo()
        {
        }

        /// <summary>
        /// Creates a new collection on each call and fills it in fixed order: Domicilio, Teléfonos,
        /// Servicios web, Familiares, the asociados group, Inscrito en, and two Consulta groups. An
        /// empty source list produces no group, so a group's index in the result depends on how
        /// many earlier lists had entries, while IdGrupo stays fixed per source list.
        /// </summary>
        public static ObservableCollection<_PersonasGrupo> LlenaLista()
        {
            // This local collection is what gets returned; the static All property is not assigned
            // here.
            ObservableCollection<_PersonasGrupo> All = new ObservableCollection<_PersonasGrupo>();
            if (VariablesGlobales.domicilio_.Count != 0)
            {
                All.Add(new _PersonasGrupo("Domicilio", true));
                // As the first possible group, it always lands at index 0.
                if (All.Count == 1)
                    numLista = 0;
                // pos restarts at 0 for each group, so IdPosicion counts within the group, not
                // across the whole result.
                pos = 0;
                foreach (string vdomicilios in VariablesGlobales.domicilio_)
                {
                    All[numLista].Add(new _Personas
                    {
                        Name = vdomicilios,
                        IdGrupo = 0,
                        IdPosicion = pos,
                        TextoColorAccion = "#1E88E5"
                    });
                    pos = pos + 1;
                }
            }

            if (VariablesGlobales.telefonos_.Count != 0)
            {
                All.Add(new _PersonasGrupo("Teléfonos", true));
                // Each switch maps the new count n to index n-1, the group just added. Its cases
                // cover every count the block can reach, so the default branch is never taken. For
                // example, with no addresses but two phones, Count is 1, numLista becomes 0, and
                // the phones get IdPosicion 0 and 1.
                switch (All.Count)
                {
                    case 1:
                        numLista = 0;
                        break;
                    case 2:
                        numLista = 1;
                        break;
                    default:
                        break;
                }
                pos = 0;
                foreach (string vtelefonos in VariablesGlobales.telefonos_)
                {
                    string texto;

                    texto = "#1E88E5";

                    // IdGrupo 1 marks phone rows wherever their group lands in the result.
                    All[numLista].Add(new _Personas
                    {
                        Name = vtelefonos,
                        IdGrupo = 1,
                        IdPosicion = pos,
                        TextoColorAccion = texto
                    });
                    pos = pos + 1;
                }
            }

            if (VariablesGlobales.serviciosweb_.Count != 0)
            {
                All.Add(new _PersonasGrupo("Servicios web", true));
                // Count here can be 1, 2 or 3, depending on how many of the two previous lists had
                // entries.
                switch (All.Count)
                {
                    case 1:
                        numLista = 0;
                        break;
                    case 2:
                        numLista = 1;
                        break;
                    case 3:
                        numLista = 2;
                        break;
                    default:
                        break;
                }
                pos = 0;
                foreach (string vsweb in VariablesGlobales.serviciosweb_)
                {
                    string texto;
                    texto = texto = "#1E88E5";

                    // IdGrupo 2 tags web service rows; their color is the same blue as the
                    // preceding groups.
                    All[numLista].Add(new _Personas
                    {
                        Name = vsweb,
                        IdGrupo = 2,
                        IdPosicion = pos,
                        TextoColorAccion = texto
                    });
                    pos = pos + 1;
                }
            }

            if (VariablesGlobales.familiares_.Count != 0)
            {
                All.Add(new _PersonasGrupo("Familiares", true));
                switch (All.Count)
                {
                    case 1:
                        numLista = 0;
                        break;
                    case 2:
                        numLista = 1;
                        break;
                    case 3:
                        numLista = 2;
                        break;
                    case 4:
                        numLista = 3;
                        break;
                    default:
                        break;
                }
                pos = 0;
                foreach (string vfamiliar in VariablesGlobales.familiares_)
                {
                    string texto;
                    texto = "#1E88E5";

                    // IdGrupo 3 tags the Familiares rows.
                    All[numLista].Add(new _Personas
                    {
                        Name = vfamiliar,
                        IdGrupo = 3,
                        IdPosicion = pos,
                        TextoColorAccion = texto
                    });
                    pos = pos + 1;
                }
            }
            if (VariablesGlobales.asociados_.Count != 0)
            {
                // This title ends with a space, so it is a different string from the Familiares
                // title above; its rows get IdGrupo 4.
                All.Add(new _PersonasGrupo("Familiares ", true));
                switch (All.Count)
                {
                    case 1:
                        numLista = 0;
                        break;
                    case 2:
                        numLista = 1;
                        break;
                    case 3:
                        numLista = 2;
                        break;
                    case 4:
                        numLista = 3;
                        break;
                    case 5:
                        numLista = 4;
                        break;
                    default:
                        break;
                }
                pos = 0;
                foreach (string vasociado in VariablesGlobales.asociados_)
                {
                    string texto;
                    texto = "#1E88E5";

                    All[numLista].Add(new _Personas
                    {
                        Name = vasociado,
                        IdGrupo = 4,
                        IdPosicion = pos,
                        TextoColorAccion = texto
                    });
                    pos = pos + 1;
                }
            }
            if (VariablesGlobales.inscripciones_.Count != 0)
            {
                All.Add(new _PersonasGrupo("Inscrito en", true));
                switch (All.Count)
                {
                    case 1:
                        numLista = 0;
                        break;
                    case 2:
                        numLista = 1;
                        break;
                    case 3:
                        numLista = 2;
                        break;
                    case 4:
                        numLista = 3;
                        break;
                    case 5:
                        numLista = 4;
                        break;
                    case 6:
                        numLista = 5;
                        break;
                    default:
                        break;
                }
                pos = 0;
                foreach (string vinscritos in VariablesGlobales.inscripciones_)
                {
                    string texto;
                    // Enrollment rows alone use the gray #9E9E9E; every other group uses #1E88E5.
                    texto = "#9E9E9E";

                    All[numLista].Add(new _Personas
                    {
                        Name = vinscritos,
                        IdGrupo = 5,
                        IdPosicion = pos,
                        TextoColorAccion = texto
                    });
                    pos = pos + 1;
                }
            }
            if (VariablesGlobales.infoAlumn_.Count != 0)
            {
                // Count after this Add can be anywhere from 1 to 7.
                All.Add(new _PersonasGrupo("Consulta", true));
                switch (All.Count)
                {
                    case 1:
                        numLista = 0;
                        break;
                    case 2:
                        numLista = 1;
                        break;
                    case 3:
                        numLista = 2;
                        break;
                    case 4:
                        numLista = 3;
                        break;
                    case 5:
                        numLista = 4;
                        break;
                    case 6:
                        numLista = 5;
                        break;
                    case 7:
                        numLista = 6;
                        break;
                    default:
                        break;
                }
                pos = 0;
                foreach (string vinfoalum in VariablesGlobales.infoAlumn_)
                {
                    string texto;
                    texto = "#1E88E5";
                    All[numLista].Add(new _Personas
                    {
                        Name = vinfoalum,
                        IdGrupo = 6,
                        IdPosicion = pos,
                        TextoColorAccion = texto
                    });
                    pos = pos + 1;
                }
            }

            if (VariablesGlobales.infoProf_.Count != 0)
            {
                // This title ends with a space and differs as a string from the Consulta group
                // above; its rows carry IdGrupo 7.
                All.Add(new _PersonasGrupo("Consulta ", true));
                // With all eight lists non-empty, Count reaches 8 here and numLista becomes 7.
                switch (All.Count)
                {
                    case 1:
                        numLista = 0;
                        break;
                    case 2:
                        numLista = 1;
                        break;
                    case 3:
                        numLista = 2;
                        break;
                    case 4:
                        numLista = 3;
                        break;
                    case 5:
                        numLista = 4;
                        break;
                    case 6:
                        numLista = 5;
                        break;
                    case 7:
                        numLista = 6;
                        break;
                    case 8:
                        numLista = 7;
                        break;
                    default:
                        break;
                }
                pos = 0;
                foreach (string vinfoprof in VariablesGlobales.infoProf_)
                {
                    string texto;
                    texto = texto = "#1E88E5";
                    All[numLista].Add(new _Personas
                    {
                        Name = vinfoprof,
                        IdGrupo = 7,
                        IdPosicion = pos,
                        TextoColorAccion = texto
                    });
                    pos = pos + 1;
                }
            }

            // The result holds between zero and eight groups; when every source list is empty, it
            // comes back empty.
            return All;

        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Used by the Expanded setter to announce its own change and the change of StateIcon. The
        /// null-conditional call skips raising when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
