/*
 * WCF service contract whose only operation parses text into an AamvaCard.
 */
using System.ServiceModel;
using AamvaDriverLicense = SELVARIA.AamvaCard;

namespace Aamva
{
    [ServiceContract]
    public interface IAamvaParserService
    {
        [OperationContract]
        AamvaDriverLicense Parse(string text);
    }
}
