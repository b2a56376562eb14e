/*
 * Declares one void method, OpenPDF, that receives a file path string.
 */
namespace BrataLio.Core.Interfaces
{
    public interface IAbrirPDF
    {
        void OpenPDF(string filePath);
    }
}
