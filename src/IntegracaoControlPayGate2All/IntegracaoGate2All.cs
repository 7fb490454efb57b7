/*
 * Calls a gateway's REST API with HttpWebRequest and Json.NET: a sale intention POST, transaction
 * reads by id or by referenceId, and body-less PUTs to a transaction's capture and void paths.
 * Each call reads the base URL and two credentials through GetParametroValue, appends a fixed
 * path, sets TLS 1.2 process-wide, sends the credentials as headers and deserializes the reply
 * into an entity type. The class has no fields. An error status arrives as a WebException with
 * ProtocolError; the POST and the id read then throw, while the referenceId read, capture and void
 * return an object with only message set.
 */
using Newtonsoft.Json;
using System;
using System.Data;
using System.IO;
using System.Net;
using IntegracaoControlPayGate2All.Entity;
using IntegracaoControlPayGate2All.Entity.Response;

namespace IntegracaoControlPayGate2All
{
    [Serializable]
    public class IntegracaoGate2All
    {
        /// <summary>
        /// Posts the request as JSON to /v1/intention and returns the reply with the sent JSON and
        /// raw reply attached; every failure, an error status included, is thrown.
        /// </summary>
        public IntencaoVendaResponse IntencaoVenda(IntencaoVendaRequest IntencaoVenda)
        {
            IntencaoVendaResponse proRetorno = new IntencaoVendaResponse();
            try
            {
                var postData = JsonConvert.SerializeObject(IntencaoVenda, Newtonsoft.Json.Formatting.None);

                proRetorno.JsonEnvio = postData;

                // The assignment replaces the process-wide protocol set, so later connections
                // anywhere in the process use only TLS 1.2 until something assigns it again.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                string EndPoint = GetParametroValue("UrlGate2All").Trim();

                string authenticationApi = GetParametroValue("authenticationApi").Trim();
                string authenticationKey = GetParametroValue("authenticationKey").Trim();

                // Appended to the trimmed base as is, so a stored base URL ending in a slash
                // yields a doubled slash.
                EndPoint = EndPoint + "/v1/intention";

                var httpWebRequest = (HttpWebRequest)WebRequest.Create(EndPoint);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                httpWebRequest.Headers.Add("authenticationApi", authenticationApi);
                httpWebRequest.Headers.Add("authenticationKey", authenticationKey);

                // Close, repeated by Dispose at the end of the block, closes the request stream so
                // the body is complete before GetResponse.
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(postData);
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                // An error status throws WebException here; the catch reads that body.
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();

                    // An empty body or JSON null yields null, so the next line throws
                    // NullReferenceException, which the catch rethrows as a plain Exception.
                    proRetorno = (IntencaoVendaResponse)JsonConvert.DeserializeObject(result, typeof(IntencaoVendaResponse));

                    // Deserialization built a new object, so the sent JSON assigned earlier is
                    // gone and is set again with the raw reply.
                    proRetorno.JsonEnvio = postData;
                    proRetorno.JsonRetorno = result;

                    return proRetorno;
                }


            }
            catch (Exception ex)
            {
                // ProtocolError means the server answered with an error status, whose body comes
                // from WebException.Response; each catch below opens with this test.
                if (ex is WebException && ((WebException)ex).Status == WebExceptionStatus.ProtocolError)
                {
                    var webResponse = ((WebException)ex).Response;
                    using (var errorResponse = webResponse.GetResponseStream())
                    {
                        StreamReader reader = new StreamReader(errorResponse);
                        String erro = reader.ReadToEnd();
                        // The unparsed error body becomes the whole message; the original
                        // exception is not attached as inner exception.
                        throw new Exception(erro);
                    }
                }
                // Other failures, such as a connection, JSON or parameter lookup error, become a
                // plain Exception whose message is the original message directly followed by its
                // stack trace.
                throw new Exception(ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// GETs /v1/transactions/{transactionId} and returns the record with the called URL in
        /// JsonEnvio and the raw reply in JsonRetorno; an error status is thrown with the extracted
        /// message.
        /// </summary>
        public ConsultaResponse Consulta(string transactionId)
        {
            try
            {
                string EndPoint = GetParametroValue("UrlGate2All").Trim();

                string authenticationApi = GetParametroValue("authenticationApi").Trim();
                string authenticationKey = GetParametroValue("authenticationKey").Trim();

                EndPoint = EndPoint + "/v1/transactions/"+ transactionId;

                
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                var httpWebRequest = (HttpWebRequest)WebRequest.Create(EndPoint);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "GET";

                httpWebRequest.Headers.Add("authenticationApi", authenticationApi);
                httpWebRequest.Headers.Add("authenticationKey", authenticationKey);

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();

                    // The reply must be one JSON object; payment.card and customer fill the nested
                    // types, and unknown members are ignored.
                    ConsultaResponse proRetorno = (ConsultaResponse)JsonConvert.DeserializeObject(result, typeof(ConsultaResponse));

                    proRetorno.JsonEnvio = EndPoint;
                    proRetorno.JsonRetorno = result;

                    return proRetorno;
                }
            }
            catch (Exception ex)
            {
                
                if (ex is WebException && ((WebException)ex).Status == WebExceptionStatus.ProtocolError)
                {
                    var webResponse = ((WebException)ex).Response;
                    using (var errorResponse = webResponse.GetResponseStream())
                    {
                        StreamReader reader = new StreamReader(errorResponse);
                        String erro = reader.ReadToEnd();
                        // An error body without the "error" member is used raw, and an empty one
                        // gives the HTTP error.
                        IntencaoErro retorno = (IntencaoErro)JsonConvert.DeserializeObject(erro, typeof(IntencaoErro));

                        // A plain-text error body makes the deserialization above throw
                        // JsonReaderException, which leaves this catch in place of the gateway
                        // message.
                        ConsultaResponse proRetorno = new ConsultaResponse();

                        // Example: body {"error":{"message":"X"}} throws X, while {"error":null}
                        // throws the raw body. The object here only holds the text; callers never
                        // receive it.
                        proRetorno.message = retorno == null ? ex.Message : retorno.error != null ? retorno.error.message : erro;
                        throw new Exception(proRetorno.message);
                    }
                }
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// GETs transactions matching referenceId, returned in Retorno; unlike Consulta, an error
        /// status comes back in message instead of being thrown.
        /// </summary>
        public ConsultaRefResponse ConsultaReferenceId(string referenceId)
        {
            try
            {
                string EndPoint = GetParametroValue("UrlGate2All").Trim();

                string authenticationApi = GetParametroValue("authenticationApi").Trim();
                string authenticationKey = GetParametroValue("authenticationKey").Trim();

                EndPoint = EndPoint + "/v1/transactions?referenceId=" + referenceId;

                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                var httpWebRequest = (HttpWebRequest)WebRequest.Create(EndPoint);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "GET";

                httpWebRequest.Headers.Add("authenticationApi", authenticationApi);
                httpWebRequest.Headers.Add("authenticationKey", authenticationKey);

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();

                    // Retorno is a list, so the reply must be a JSON array; it is wrapped in an
                    // object with that one member, and Json.NET accepts the single quotes.
                    // Example: [{"transactionId":"a"},{"transactionId":"b"}] gives two items. An
                    // object reply cannot fill the list and ends in the catch.
                    ConsultaRefResponse proRetorno = (ConsultaRefResponse)JsonConvert.DeserializeObject("{'Retorno':" + result +"}", typeof(ConsultaRefResponse));

                    proRetorno.JsonEnvio = EndPoint;
                    proRetorno.JsonRetorno = result;

                    return proRetorno;
                }
            }
            catch (Exception ex)
            {

                if (ex is WebException && ((WebException)ex).Status == WebExceptionStatus.ProtocolError)
                {
                    var webResponse = ((WebException)ex).Response;
                    using (var errorResponse = webResponse.GetResponseStream())
                    {
                        StreamReader reader = new StreamReader(errorResponse);
                        String erro = reader.ReadToEnd();
                        // This error body is read as a flat object with a top-level message, not
                        // as the nested error shape used by the other calls; any other body is
                        // used raw, and an empty one gives the HTTP error.
                        ConsultaResponse retorno = (ConsultaResponse)JsonConvert.DeserializeObject(erro, typeof(ConsultaResponse));

                        ConsultaRefResponse proRetorno = new ConsultaRefResponse();

                        // Example: body {"message":"X"} gives X; {"error":{"message":"X"}} has no
                        // top-level message, so message holds that whole raw body.
                        proRetorno.message = retorno == null ? ex.Message : retorno.message ?? erro;
                        // Retorno is null on this path, so callers must check message before
                        // reading the list.
                        return proRetorno;
                    }
                }
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// PUTs to /v1/transactions/{transactionId}/capture without a body and returns the
        /// transaction with the called URL and raw reply attached; an error status comes back in
        /// message.
        /// </summary>
        public CapturaResponse Captura(string transactionId)
        {
            try
            {
                string EndPoint = GetParametroValue("UrlGate2All").Trim();

                string authenticationApi = GetParametroValue("authenticationApi").Trim();
                string authenticationKey = GetParametroValue("authenticationKey").Trim();

                EndPoint = EndPoint + "/v1/transactions/" + transactionId + "/capture";


                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                var httpWebRequest = (HttpWebRequest)WebRequest.Create(EndPoint);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "PUT";

                httpWebRequest.Headers.Add("authenticationApi", authenticationApi);
                httpWebRequest.Headers.Add("authenticationKey", authenticationKey);

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();

                    CapturaResponse proRetorno = (CapturaResponse)JsonConvert.DeserializeObject(result, typeof(CapturaResponse));

                    proRetorno.JsonEnvio = EndPoint;
                    proRetorno.JsonRetorno = result;

                    return proRetorno;
                }
            }
            catch (Exception ex)
            {

                if (ex is WebException && ((WebException)ex).Status == WebExceptionStatus.ProtocolError)
                {
                    var webResponse = ((WebException)ex).Response;
                    using (var errorResponse = webResponse.GetResponseStream())
                    {
                        StreamReader reader = new StreamReader(errorResponse);
                        String erro = reader.ReadToEnd();
                        // An error body without the "error" member is used raw, and an empty one
                        // gives the HTTP error.
                        IntencaoErro retorno = (IntencaoErro)JsonConvert.DeserializeObject(erro, typeof(IntencaoErro));

                        CapturaResponse proRetorno = new CapturaResponse();

                        // Example: body {"error":{"message":"X"}} gives X; {"error":null} has no
                        // nested error, so message holds the raw body.
                        proRetorno.message = retorno == null ? ex.Message : retorno.error != null ? retorno.error.message : erro;
                        // Every other member keeps its default, status 0 included, so message is
                        // the caller's only sign of failure.
                        return proRetorno;
                    }
                }
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// Voids a transaction. A gateway HTTP error is returned in message, and the raw body is
        /// used when no nested error is present, or the HTTP error when the body is empty.
        /// </summary>
        public CancelamentoResponse Cancelamento(string transactionId)
        {
            try
            {
                string EndPoint = GetParametroValue("UrlGate2All").Trim();

                string authenticationApi = GetParametroValue("authenticationApi").Trim();
                string authenticationKey = GetParametroValue("authenticationKey").Trim();

                // Same path shape as Captura with /void; no body is sent either.
                EndPoint = EndPoint + "/v1/transactions/" + transactionId + "/void";


                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                var httpWebRequest = (HttpWebRequest)WebRequest.Create(EndPoint);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "PUT";

                httpWebRequest.Headers.Add("authenticationApi", authenticationApi);
                httpWebRequest.Headers.Add("authenticationKey", authenticationKey);

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();

                    // JsonEnvio and JsonRetorno are not filled on this path, and an empty reply
                    // returns null.
                    CancelamentoResponse proRetorno = (CancelamentoResponse)JsonConvert.DeserializeObject(result, typeof(CancelamentoResponse));

                    return proRetorno;
                }
            }
            catch (Exception ex)
            {
                if (ex is WebException && ((WebException)ex).Status == WebExceptionStatus.ProtocolError)
                {
                    var webResponse = ((WebException)ex).Response;
                    using (var errorResponse = webResponse.GetResponseStream())
                    {
                        StreamReader reader = new StreamReader(errorResponse);
                        String erro = reader.ReadToEnd();
                        // A plain-text error body makes this throw JsonReaderException, which
                        // leaves the method instead of a returned message.
                        IntencaoErro retorno = (IntencaoErro)JsonConvert.DeserializeObject(erro, typeof(IntencaoErro));

                        CancelamentoResponse proRetorno = new CancelamentoResponse();

                        // When the body deserializes to null, for example when it is empty,
                        // message holds the HTTP error.
                        if (retorno != null)
                        {
                            if (retorno.error != null)
                            {
                                proRetorno.message = retorno.error.message;
                            }
                            else
                            {
                                proRetorno.message = erro;
                            }
                        }
                        else
                        {
                            proRetorno.message = ex.Message;
                        }

                        
                        return proRetorno;
                    }
                }
                throw new Exception(ex.Message);
            }
        }




        /// <summary>
        /// Sets parametroKey on a new ParametrosConfig, calls ListarFiltro and returns the
        /// parametroValue column of the first row; a null table or zero rows give an empty string,
        /// and further rows are ignored.
        /// </summary>
        protected string GetParametroValue(string Key)
        {
            string proRetorno = string.Empty;
            try
            {
                // Each public call above does three such lookups per request.
                JALLENIX.DATAENTITIES.ParametrosConfig Parametros = new JALLENIX.DATAENTITIES.ParametrosConfig();
                Parametros.parametroKey = Key;
                DataTable Retorno = Parametros.ListarFiltro();

                if (Retorno != null)
                {
                    if (Retorno.Rows.Count > 0)
                    {
                        // DBNull turns into an empty string through ToString; a table without a
                        // parametroValue column throws ArgumentException.
                        proRetorno = Retorno.Rows[0]["parametroValue"].ToString();
                    }
                }
            }
            catch (Exception)
            {
                // throw; keeps the exception and stack trace; the public methods call this inside
                // their try, so their catch blocks rewrap it.
                throw;
            }

            return proRetorno;
        }

    }
}
