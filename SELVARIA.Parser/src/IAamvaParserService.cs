/*
 * Declares a WCF service contract whose single operation turns text into an AamvaCard.
 */
using System.ServiceModel;
namespace SELVARIA
{
      [ServiceContract]
    internal interface IAamvaParserService
    {
        [OperationContract]
        AamvaCard Parse(string text);
    }
}
