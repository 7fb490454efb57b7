// Stand-in for the payment gateway that IntegracaoGate2All calls, which can't be had on this
// machine: a small HTTP server on 127.0.0.1 that keeps its transactions in memory and serves only
// the five calls the client makes. Written from the client's calls alone.
//
//   dotnet run --project stubs/Gateway -- [port] [authenticationApi] [authenticationKey]
//
// The defaults are the values of the rows in src/DATAENTITIES/ParametrosConfig.sql.
// Status numbers (the stand-in's own): 1 created, 2 captured, 3 voided.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Gateway
{
    public class Program
    {
        public static void Main(string[] args)
        {
            Servidor servidor = new Servidor(args.Length > 0 ? int.Parse(args[0]) : 5080,
                args.Length > 1 ? args[1] : "api-local", args.Length > 2 ? args[2] : "key-local");
            servidor.Iniciar();
            Console.WriteLine("Payment gateway stand-in listening on " + servidor.Endereco);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// Answers one request at a time on a background thread, so the store needs no lock.
    /// </summary>
    public class Servidor
    {
        private const int Criada = 1, Capturada = 2, Cancelada = 3;

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, JObject> transacoes = new Dictionary<string, JObject>();
        private readonly string authenticationApi;
        private readonly string authenticationKey;

        public string Endereco { get; }

        public Servidor(int porta, string authenticationApi, string authenticationKey)
        {
            this.authenticationApi = authenticationApi;
            this.authenticationKey = authenticationKey;
            Endereco = "http://127.0.0.1:" + porta;
            listener.Prefixes.Add(Endereco + "/");
        }

        public void Iniciar()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    Atender(listener.GetContext());
                }
            }) { IsBackground = true }.Start();
        }

        private void Atender(HttpListenerContext contexto)
        {
            HttpListenerRequest request = contexto.Request;
            string caminho = request.Url.AbsolutePath.TrimEnd('/');
            (int codigo, JToken corpo) resposta;

            if (request.Headers["authenticationApi"] != authenticationApi
                || request.Headers["authenticationKey"] != authenticationKey)
            {
                resposta = (401, "invalid authentication keys");
            }
            else
            {
                string corpo = new StreamReader(request.InputStream).ReadToEnd();
                resposta = Rotear(request.HttpMethod, caminho, request.QueryString["referenceId"], corpo);
            }

            if (resposta.codigo != 200)
            {
                // The lookup by reference reads a flat error body; the other calls a nested one.
                JObject mensagem = new JObject { ["message"] = resposta.corpo };
                resposta.corpo = request.HttpMethod == "GET" && caminho == "/v1/transactions"
                    ? mensagem : new JObject { ["error"] = mensagem };
            }

            byte[] dados = Encoding.UTF8.GetBytes(resposta.corpo.ToString(Formatting.None));
            contexto.Response.StatusCode = resposta.codigo;
            contexto.Response.ContentType = "application/json";
            contexto.Response.ContentLength64 = dados.Length;
            contexto.Response.OutputStream.Write(dados, 0, dados.Length);
            contexto.Response.Close();
        }

        private (int, JToken) Rotear(string metodo, string caminho, string referenceId, string corpo)
        {
            string[] partes = caminho.Split('/');
            if (metodo == "POST" && caminho == "/v1/intention")
            {
                return Intencao(corpo);
            }
            if (metodo == "GET" && caminho == "/v1/transactions")
            {
                return (200, new JArray(transacoes.Values
                    .Where(t => (string)t["referenceId"] == referenceId)
                    .Select(t => new JObject
                    {
                        ["transactionId"] = t["transactionId"],
                        ["amount"] = t["amount"],
                        ["status"] = t["status"],
                        ["dtTransaction"] = t["dtTransaction"]
                    })));
            }
            if (partes.Length < 4 || partes[1] != "v1" || partes[2] != "transactions")
            {
                return (404, "not found");
            }

            JObject transacao;
            if (!transacoes.TryGetValue(partes[3], out transacao))
            {
                return (404, "transaction not found");
            }
            if (metodo == "GET" && partes.Length == 4)
            {
                return (200, transacao);
            }
            if (metodo == "PUT" && partes.Length == 5 && partes[4] == "capture")
            {
                if ((int)transacao["status"] == Cancelada)
                {
                    return (400, "transaction is voided");
                }
                transacao["status"] = Capturada;
                return (200, transacao);
            }
            if (metodo == "PUT" && partes.Length == 5 && partes[4] == "void")
            {
                if ((int)transacao["status"] == Cancelada)
                {
                    return (400, "transaction already voided");
                }
                transacao["status"] = Cancelada;
                return (200, transacao);
            }
            return (404, "not found");
        }

        private (int, JToken) Intencao(string corpo)
        {
            JObject pedido;
            try
            {
                pedido = JObject.Parse(corpo);
            }
            catch (JsonReaderException)
            {
                return (400, "invalid JSON body");
            }

            decimal valor;
            if (string.IsNullOrEmpty((string)pedido["referenceId"]))
            {
                return (400, "referenceId is required");
            }
            if (!decimal.TryParse((string)pedido["amount"], NumberStyles.Number, CultureInfo.InvariantCulture, out valor)
                || valor <= 0)
            {
                return (400, "amount must be a positive number");
            }

            // Only the card's non-null fields are kept, so that the client's int fields bind.
            JObject pagamento = new JObject();
            JObject card = (pedido["payment"] as JObject)?["card"] as JObject;
            if (card != null)
            {
                pagamento["card"] = new JObject(card.Properties().Where(p => p.Value.Type != JTokenType.Null));
            }
            JObject cliente = pedido["customer"] as JObject;

            string transactionId = Guid.NewGuid().ToString("N");
            transacoes[transactionId] = new JObject
            {
                ["transactionId"] = transactionId,
                ["referenceId"] = pedido["referenceId"],
                ["description"] = pedido["description"],
                ["amount"] = pedido["amount"],
                ["status"] = Criada,
                ["dtTransaction"] = DateTime.Now,
                ["payment"] = pagamento,
                ["customer"] = new JObject { ["name"] = cliente?["name"], ["document"] = cliente?["document"] },
                ["postBackUrl"] = pedido["postBackUrl"],
                ["redirectUrl"] = pedido["redirectUrl"]
            };
            return (200, new JObject
            {
                ["transactionId"] = transactionId,
                ["url"] = Endereco + "/checkout/" + transactionId
            });
        }
    }
}
