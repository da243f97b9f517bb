/*
 * WCF contract that stores cards and finds one by number and jc; only Find and Clear are service
 * operations.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace SELVARIA.Shared.DataService
{
    [ServiceContract]
    public interface ILoggingService
    {
        void Add(Card card);

        void Add(IEnumerable<Card> cards);

        [OperationContract]
        Card Find(string number, string jc);

        [OperationContract]
        void Clear();
    }
}
