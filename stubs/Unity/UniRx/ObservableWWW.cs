// Stand-in for UniRx's ObservableWWW: HTTP GET through HttpClient, the reply or error delivered on
// the engine's main thread; a non-2xx status is an error.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class ObservableWWW
    {
        static readonly HttpClient client = new HttpClient();

        public static IObservable<string> Get(string url)
        {
            return Rx.Select(Fetch(url), bytes => Encoding.UTF8.GetString(bytes));
        }

        public static IObservable<WWW> GetWWW(string url)
        {
            return Rx.Select(Fetch(url), bytes => new WWW(bytes));
        }

        static IObservable<byte[]> Fetch(string url)
        {
            return Rx.Create<byte[]>(observer => {
                var cancel = new CancellationTokenSource();
                // Errors arrive as HttpRequestException rather than UniRx's WWWErrorException, and
                // an unreachable network fails at once without sending any request.
                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    Engine.Post(() => observer.OnError(new HttpRequestException("network not reachable: " + url)));
                } else {
                    Engine.BeginRequest();
                    _ = Send(url, observer, cancel.Token);
                }
                return cancel.Cancel;
            });
        }

        static async Task Send(string url, IObserver<byte[]> observer, CancellationToken token)
        {
            try {
                using (HttpResponseMessage reply = await client.GetAsync(url, token).ConfigureAwait(false)) {
                    if (!reply.IsSuccessStatusCode) {
                        throw new HttpRequestException((int)reply.StatusCode + " " + reply.ReasonPhrase + ": " + url, null, reply.StatusCode);
                    }
                    byte[] bytes = await reply.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    Engine.Post(() => {
                        observer.OnNext(bytes);
                        observer.OnCompleted();
                    });
                }
            } catch (Exception e) {
                Engine.Post(() => observer.OnError(e));
            } finally {
                Engine.EndRequest();
            }
        }
    }
}
