/*
 * Declares Hablar, an asynchronous method that takes text and completes with a bool.
 */
using System.Threading.Tasks;

namespace BrataLio.Core.Interfaces
{
    public interface ITextToSpeech
    {
        Task<bool> Hablar(string text);
    }
}
