/*
 * Request type that adds nothing to the fields it inherits from MoZalteToBaseRequest.
 */
namespace Stage.Model
{
    public class MoValidateCodeRequest : MoZalteToBaseRequest
    {
    }
}
