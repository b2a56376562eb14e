/*
 * Plain data holder for a person entry: a name, group and position numbers, and a string
 * TextoColorAccion. It has no behaviour of its own.
 */
namespace BrataLio.ViewModel
{
    public class _Personas
    {
        public string Name
        {
            get;
            set;
        }
        public int IdGrupo
        {
            get;
            set;
        }
        public int IdPosicion
        {
            get;
            set;
        }
        public string TextoColorAccion
        {
            get;
            set;
        }
    }
}
