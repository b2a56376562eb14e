/*
 * Chooses the list row template for a student to deliver: the sent template when GuardiaGrupo is
 * set, otherwise the ordinary one. The item is cast to AlumnoAEntregar before the check.
 */
using BrataLio.Core;
using Xamarin.Forms;

namespace BrataLio.Service
{
    public class EntregarAlumTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AlumnoEntrega { get; set; }
        public DataTemplate AlumnoEntregaEnviado { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var elem = item as AlumnoAEntregar;
            if (elem.GuardiaGrupo != null)
                return AlumnoEntregaEnviado;
            else
                return AlumnoEntrega;
        }
    }
}
