/*
 * Reply type of the create-URL call; it adds nothing to FenrofenResponse.
 */
using System.Runtime.Serialization;

namespace Com.Fenrofen.OpenApi.Response
{
    [DataContract()]
    public class IntegralExchangeCreateUrlResponseV1 : FenrofenResponse
    {
    }
}
