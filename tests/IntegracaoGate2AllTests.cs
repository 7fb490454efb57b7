/*
 * Integration tests that run the client against the in-memory gateway server (Servidor) through
 * the real settings table in PostgreSQL. One GatewayFixture serves the whole collection: it saves
 * the current UrlGate2All, authenticationApi and authenticationKey rows, then writes the server's
 * address and keys into them. Every test opens its own transactions under its own reference,
 * because the server's store lives as long as the fixture. Tests that point a row elsewhere
 * restore it in finally, so the tests after them still reach the server. All of it needs the
 * database that DATAENTITIES_CONNECTION names, or the local default.
 */
using Gateway;
using IntegracaoControlPayGate2All;
using IntegracaoControlPayGate2All.Entity;
using JALLENIX.DATAENTITIES;
using Npgsql;
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace IntegracaoGate2All.Tests
{
    /// <summary>
    /// Starts the payment gateway's stand-in on a free port and points the settings rows at it,
    /// putting the rows back as they were at the end.
    /// </summary>
    public class GatewayFixture : IDisposable
    {
        /// <summary>
        /// Servidor compares these with the authenticationApi and authenticationKey headers and
        /// answers 401 on any difference, so the rows must carry exactly these values.
        /// </summary>
        public const string Api = "api-teste", Key = "key-teste";
        private static readonly string[] Chaves = { "UrlGate2All", "authenticationApi", "authenticationKey" };
        /// <summary>
        /// Holds one entry per key, in the order of Chaves; null means the row did not exist, and
        /// Dispose then deletes it.
        /// </summary>
        private readonly string[] originais;

        public Servidor Servidor { get; }

        public GatewayFixture()
        {
            Servidor = new Servidor(PortaLivre(), Api, Key);
            Servidor.Iniciar();

            // Takes the first matching row's parametroValue, or null when no row matches. This
            // must run before the three writes below, or it would save the test values instead of
            // the originals.
            originais = Chaves.Select(c => new ParametrosConfig { parametroKey = c }.ListarFiltro())
                .Select(t => t.Rows.Count > 0 ? t.Rows[0]["parametroValue"].ToString() : null).ToArray();
            Gravar("UrlGate2All", Servidor.Endereco);
            Gravar("authenticationApi", Api);
            Gravar("authenticationKey", Key);
        }

        public static int PortaLivre()
        {
            // Port 0 lets the operating system pick an unused port, which is read back and
            // released for Servidor or the proxy to bind.
            TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            int porta = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
            return porta;
        }

        /// <summary>
        /// Writes one settings row, or deletes it when the value is null.
        /// </summary>
        public static void Gravar(string chave, string valor)
        {
            // Uses the same connection source as ParametrosConfig.ListarFiltro, so what is written
            // here is what the settings reads see.
            string conexao = Environment.GetEnvironmentVariable("DATAENTITIES_CONNECTION")
                ?? "Host=127.0.0.1;Username=jallenix;Password=jallenix;Database=jallenix";
            using (var connection = new NpgsqlConnection(conexao))
            using (var command = new NpgsqlCommand(valor == null
                ? "DELETE FROM ParametrosConfig WHERE parametroKey = @chave"
                : "INSERT INTO ParametrosConfig (parametroKey, parametroValue) VALUES (@chave, @valor) " +
                  "ON CONFLICT (parametroKey) DO UPDATE SET parametroValue = EXCLUDED.parametroValue", connection))
            {
                command.Parameters.AddWithValue("chave", chave);
                command.Parameters.AddWithValue("valor", (object)valor ?? DBNull.Value);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            // Writing the saved value back restores each row. For example, a key that was absent
            // at start gives null and so a DELETE.
            for (int i = 0; i < Chaves.Length; i++)
            {
                Gravar(Chaves[i], originais[i]);
            }
        }
    }

    /// <summary>
    /// xUnit builds one GatewayFixture for every class in the "Gateway" collection and disposes it
    /// after the last of them, so the server and the rewritten rows are shared.
    /// </summary>
    [CollectionDefinition("Gateway")]
    public class GatewayCollection : ICollectionFixture<GatewayFixture>
    {
    }

    /// <summary>
    /// Calls IntegracaoGate2All as a host does. One collection, so the tests that change settings
    /// rows never run beside the others.
    /// </summary>
    [Collection("Gateway")]
    public class IntegracaoGate2AllTests
    {
        private readonly GatewayFixture fixture;
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test gets a fresh
        /// client.
        /// </summary>
        private readonly IntegracaoControlPayGate2All.IntegracaoGate2All integracao = new IntegracaoControlPayGate2All.IntegracaoGate2All();

        public IntegracaoGate2AllTests(GatewayFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// installments goes out as the string "2", and the Consulta test reads it back as the int
        /// 2.
        /// </summary>
        private static IntencaoVendaRequest Pedido(string referenceId, string amount = "99.90")
        {
            return new IntencaoVendaRequest
            {
                referenceId = referenceId,
                amount = amount,
                description = "Pedido de teste",
                customer = new Customer { name = "Maria Silva", document = "12345678909" },
                payment = new Payment { card = new Card { type = 1, capture = false, installments = "2" } }
            };
        }

        [Fact]
        public void IntencaoVenda_devolve_transactionId_e_url()
        {
            IntencaoVendaResponse resposta = integracao.IntencaoVenda(Pedido("REF-INTENCAO"));

            Assert.False(string.IsNullOrEmpty(resposta.transactionId));
            // Servidor builds the url as its Endereco plus "/checkout/" plus the id, so it starts
            // with the fixture's address.
            Assert.StartsWith(fixture.Servidor.Endereco, resposta.url);
            // The search text has no spaces, so this expects JsonEnvio to be compact JSON.
            Assert.Contains("\"referenceId\":\"REF-INTENCAO\"", resposta.JsonEnvio);
            Assert.Contains(resposta.transactionId, resposta.JsonRetorno);
        }

        [Fact]
        public void Consulta_devolve_a_transacao()
        {
            string id = integracao.IntencaoVenda(Pedido("REF-CONSULTA")).transactionId;

            ConsultaResponse resposta = integracao.Consulta(id);

            Assert.Equal("REF-CONSULTA", resposta.referenceId);
            Assert.Equal("99.90", resposta.amount);
            // Servidor gives 1 to a transaction that is opened but neither captured nor voided.
            Assert.Equal(1, resposta.status);
            // Servidor stores only the card's non-null fields, and installments arrives as a
            // number here.
            Assert.Equal(2, resposta.payment.card.installments);
            Assert.Equal("Maria Silva", resposta.customer.name);
            Assert.Equal(fixture.Servidor.Endereco + "/v1/transactions/" + id, resposta.JsonEnvio);
        }

        [Fact]
        public void ConsultaReferenceId_lista_as_transacoes_do_pedido()
        {
            string primeira = integracao.IntencaoVenda(Pedido("REF-LISTA")).transactionId;
            string segunda = integracao.IntencaoVenda(Pedido("REF-LISTA", "10.00")).transactionId;

            ConsultaRefResponse resposta = integracao.ConsultaReferenceId("REF-LISTA");

            // Servidor lists its dictionary values with no set order, so both sides are sorted
            // before they are compared. A successful call leaves message null.
            Assert.Equal(new[] { primeira, segunda }.OrderBy(i => i), resposta.Retorno.Select(r => r.transactionId).OrderBy(i => i));
            Assert.Null(resposta.message);
            // An unknown reference gives an empty array with status 200, so Retorno is an empty
            // list, not null.
            Assert.Empty(integracao.ConsultaReferenceId("REF-SEM-TRANSACOES").Retorno);
        }

        [Fact]
        public void Captura_captura_a_transacao()
        {
            string id = integracao.IntencaoVenda(Pedido("REF-CAPTURA")).transactionId;

            var resposta = integracao.Captura(id);

            Assert.Equal(id, resposta.transactionId);
            Assert.Equal(2, resposta.status);
            Assert.EndsWith("/v1/transactions/" + id + "/capture", resposta.JsonEnvio);
            // Capture changes the stored transaction, so a later Consulta sees status 2 too.
            Assert.Equal(2, integracao.Consulta(id).status);
        }

        [Fact]
        public void Cancelamento_cancela_a_transacao()
        {
            string id = integracao.IntencaoVenda(Pedido("REF-CANCELAMENTO")).transactionId;

            var resposta = integracao.Cancelamento(id);

            Assert.Equal(id, resposta.transactionId);
            Assert.Equal(3, resposta.status);
            Assert.Equal(3, integracao.Consulta(id).status);
        }

        [Fact]
        public void IntencaoVenda_sem_amount_lanca_o_corpo_do_erro()
        {
            // Assert.Throws matches the exact type, so the client must throw Exception itself, not
            // a subclass. A null amount fails Servidor's check for a positive number.
            Exception erro = Assert.Throws<Exception>(() => integracao.IntencaoVenda(Pedido("REF-SEM-VALOR", null)));

            // The message is the whole response body, nested under "error" because the call is not
            // the GET by reference.
            Assert.Equal("{\"error\":{\"message\":\"amount must be a positive number\"}}", erro.Message);
        }

        [Fact]
        public void Consulta_de_id_desconhecido_lanca_a_mensagem()
        {
            Exception erro = Assert.Throws<Exception>(() => integracao.Consulta("desconhecido"));

            // Unlike the failed sale, the message here is only the inner text, not the JSON body.
            Assert.Equal("transaction not found", erro.Message);
        }

        [Fact]
        public void ConsultaReferenceId_com_chave_errada_devolve_a_mensagem()
        {
            // With the wrong key Servidor answers 401, and for this call its error body is flat,
            // {"message": ...}.
            GatewayFixture.Gravar("authenticationKey", "chave-errada");
            try
            {
                ConsultaRefResponse resposta = integracao.ConsultaReferenceId("REF-LISTA");

                Assert.Equal("invalid authentication keys", resposta.message);
                Assert.Null(resposta.Retorno);
            }
            finally
            {
                // Restored in finally, so a failed assertion cannot leave the wrong key for the
                // later tests of the collection.
                GatewayFixture.Gravar("authenticationKey", GatewayFixture.Key);
            }
        }

        [Fact]
        public void Captura_e_Cancelamento_devolvem_a_mensagem()
        {
            // Unknown ids give 404, and both calls report it in message instead of throwing.
            Assert.Equal("transaction not found", integracao.Captura("desconhecido").message);
            Assert.Equal("transaction not found", integracao.Cancelamento("desconhecido").message);

            string id = integracao.IntencaoVenda(Pedido("REF-CANCELADA")).transactionId;
            integracao.Cancelamento(id);

            // After the void, the capture and a second void are both refused with status 400.
            Assert.Equal("transaction is voided", integracao.Captura(id).message);
            Assert.Equal("transaction already voided", integracao.Cancelamento(id).message);

            // A proxy in front of the gateway answers 502 with an empty body.
            HttpListener proxy = new HttpListener();
            // The proxy gets its own free port, and UrlGate2All is pointed at it.
            string endereco = "http://127.0.0.1:" + GatewayFixture.PortaLivre();
            proxy.Prefixes.Add(endereco + "/");
            proxy.Start();
            // GetContextAsync takes a single request, so the proxy answers only the first call,
            // with 502 and no body.
            proxy.GetContextAsync().ContinueWith(c => { c.Result.Response.StatusCode = 502; c.Result.Response.Close(); });
            GatewayFixture.Gravar("UrlGate2All", endereco);
            try
            {
                // Only "(502)" is checked, so the test does not depend on the rest of the
                // message's wording.
                Assert.Contains("(502)", integracao.Captura(id).message);
            }
            finally
            {
                // The row is written back before the proxy stops, so later tests reach Servidor
                // again.
                GatewayFixture.Gravar("UrlGate2All", fixture.Servidor.Endereco);
                proxy.Stop();
            }
        }

        [Fact]
        public void Sem_UrlGate2All_a_chamada_falha()
        {
            // A null value deletes the row. ThrowsAny accepts any exception type, since the test
            // does not pin which one a missing address gives.
            GatewayFixture.Gravar("UrlGate2All", null);
            try
            {
                Assert.ThrowsAny<Exception>(() => integracao.Consulta("qualquer"));
            }
            finally
            {
                GatewayFixture.Gravar("UrlGate2All", fixture.Servidor.Endereco);
            }
        }

        [Fact]
        public void ListarFiltro_devolve_so_a_linha_da_chave()
        {
            DataTable linhas = new ParametrosConfig { parametroKey = "authenticationApi" }.ListarFiltro();

            DataRow linha = Assert.Single(linhas.Rows.Cast<DataRow>());
            // The query in ListarFiltro quotes its column aliases. Without that, PostgreSQL would
            // fold them to lowercase, and these lookups by name would fail.
            Assert.Equal("authenticationApi", linha["parametroKey"]);
            Assert.Equal(GatewayFixture.Api, linha["parametroValue"]);
        }
    }
}
