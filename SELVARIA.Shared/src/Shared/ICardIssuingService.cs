/*
 * Processes card data given either as plain text or as a reader result.
 */
using System.ServiceModel;
using SELVARIA.Shared;

namespace Shared
{
    public interface ICardIssuingService
    {
        void Process(string text);

        void Process(ICardReaderResult result);
    }

    
}
