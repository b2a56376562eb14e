/*
 * Declares an empty internal class with no members or behavior.
 */
namespace BrataLio.Core
{
    class EntidadesAlumno
    {
    }
}
