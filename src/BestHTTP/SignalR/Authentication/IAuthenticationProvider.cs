/*
 * Defines a pluggable authentication step: the provider reports whether authentication is needed
 * beforehand, raises a success or failure event after StartAuthentication, and can change each
 * outgoing request according to its request type.
 */
using BestHTTP;

namespace BestHTTP.SignalR.Authentication
{
    public delegate void OnAuthenticationSuccededDelegate(IAuthenticationProvider provider);
    public delegate void OnAuthenticationFailedDelegate(IAuthenticationProvider provider, string reason);

    public interface IAuthenticationProvider
    {
        bool IsPreAuthRequired { get; }

        event OnAuthenticationSuccededDelegate OnAuthenticationSucceded;
        event OnAuthenticationFailedDelegate OnAuthenticationFailed;

        void StartAuthentication();

        void PrepareRequest(HTTPRequest request, RequestTypes type);
    }
}
