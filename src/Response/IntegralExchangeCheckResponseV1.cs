/*
 * Reply type of the check call; it adds nothing to FenrofenResponse.
 */
using System.Runtime.Serialization;

namespace Com.Fenrofen.OpenApi.Response
{
    [DataContract()]
    public class IntegralExchangeCheckResponseV1 : FenrofenResponse
    {
    }
}
