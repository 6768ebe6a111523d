/*
 * Reply type of the SCF create-URL call; it adds nothing to FenrofenResponse.
 */
using System.Runtime.Serialization;

namespace Com.Fenrofen.OpenApi.Response
{
    [DataContract()]
    public class ScfCreateUrlResponseV1 : FenrofenResponse
    {
    }
}
