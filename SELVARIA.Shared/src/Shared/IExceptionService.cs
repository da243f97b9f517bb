/*
 * Builds detail text for an exception and sends it along with a description.
 */
using System;
using System.ServiceModel;

namespace Shared
{
    public interface IExceptionService
    {
        string CreateExceptionDetails(Exception e);

        void SendException(Exception e, string details, string description);
    }
}
