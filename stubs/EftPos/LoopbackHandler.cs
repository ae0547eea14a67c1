// Stands in for the internet route to the fixed https hosts the payment library names (the
// e-invoicing provider of BratnetProvider, Viva's token service) and to Viva protocol 7's
// "https://" + EftPosIP: every https request is sent to http://127.0.0.1:{httpPort} (the
// EftPosStandIn HTTP listener), path and query kept. Give EftPosHelper new HttpClient(new LoopbackHandler(port)).
namespace Stubs.EftPos;

public sealed class LoopbackHandler(int httpPort) : DelegatingHandler(new HttpClientHandler())
{
    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        if (request.RequestUri is { Scheme: "https" } uri)
            request.RequestUri = new UriBuilder(uri) { Scheme = "http", Host = "127.0.0.1", Port = httpPort }.Uri;
        return base.SendAsync(request, cancellationToken);
    }
}
