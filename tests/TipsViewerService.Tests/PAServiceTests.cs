using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using PackageAdvicesService.Entities;
using PackageAdvicesService.Services;
using PackageAdvicesService.StandIn;
using Xunit;

namespace PackageAdvicesService.Tests
{
    /// <summary>
    /// xunit creates this once for the test class and disposes it after the last test of that
    /// class.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public readonly PasStandIn StandIn = new PasStandIn(ConfigurationManager.AppSettings["PASURL"], Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pas-data.json"));
        public readonly ServiceHost Host = new ServiceHost(typeof(PAService));

        public ServiceFixture()
        {
            StandIn.Start();
            Host.Open();
        }

        public void Dispose()
        {
            Host.Close();
            StandIn.Stop();
        }
    }

    /// <summary>
    /// Each OnShowTips call is stored as its own list, so Pushed.Count counts pushes, not tips.
    /// </summary>
    public class Subscriber : IPAServiceCallback
    {
        public readonly List<List<FindAdviceResult>> Pushed = new List<List<FindAdviceResult>>();

        public void OnShowTips(IEnumerable<FindAdviceResult> tips)
        {
            // ToList copies the tips when they arrive, so later checks don't depend on the
            // sequence the callback was given.
            Pushed.Add(tips.ToList());
        }
    }

    public class PAServiceTests : IClassFixture<ServiceFixture>
    {
        private const string Token = "alice-token";
        private readonly ServiceFixture fixture;

        public PAServiceTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Single throws unless the host describes exactly one endpoint; the client reuses that
        /// endpoint's binding and address. Each call makes a new factory and channel, so tests
        /// don't share a client.
        /// </summary>
        private IPAService Connect(Subscriber subscriber)
        {
            ServiceEndpoint endpoint = fixture.Host.Description.Endpoints.Single();
            return new DuplexChannelFactory<IPAService>(new InstanceContext(subscriber), endpoint.Binding, endpoint.Address).CreateChannel();
        }

        /// <summary>
        /// The token is fixed to alice-token, with a null second argument, the Google account type
        /// and the MsiEditor name; the tables follow in the order given.
        /// </summary>
        private List<FindAdviceResult> ShowTips(IPAService client, params string[] tables)
        {
            return client.ShowMsiTableTips(Token, null, UserAccountType.Google, "MsiEditor", tables.ToList()).ToList();
        }

        [Fact]
        public void PingAnswersWithTheName()
        {
            Assert.Equal("editor", Connect(new Subscriber()).Ping("editor"));
        }

        [Fact]
        public void GetMsiTablesGivesTheTablesOfPas()
        {
            List<MsiTable> tables = Connect(new Subscriber()).GetMsiTables(Token, null, UserAccountType.Google);
            Assert.Equal(new[] { "Component", "File", "Registry" }, tables.Select(table => table.Name));
            // Index 1 is File, so this ties the File table to id 2.
            Assert.Equal(2, tables[1].Id);
        }

        [Fact]
        public void GetUserPermissionsGivesThoseOfTheTokensUser()
        {
            Permissions permissions = Connect(new Subscriber()).GetUserPermissions(Token, null, UserAccountType.Google);
            Assert.True(permissions.Canview);
            Assert.True(permissions.Cancreate);
            Assert.False(permissions.Canedit);
        }

        [Fact]
        public void ShowMsiTableTipsGivesOneResultForEachNamedTable()
        {
            List<FindAdviceResult> results = ShowTips(Connect(new Subscriber()), "Component", "File", "NoSuchTable");
            // There is one result per requested table, in request order, including a table the
            // back end doesn't know.
            Assert.Equal(new[] { "Component", "File", "NoSuchTable" }, results.Select(result => result.HeaderText));
            Assert.Equal(new[] { 1, 2 }, results[0].Tips.Select(tip => tip.Id));
            // A table with no moderated advice, or one that doesn't exist, comes back with null
            // Tips rather than an empty list.
            Assert.Null(results[1].Tips);
            Assert.Null(results[2].Tips);
            // A second request with other tables shows that the headers follow the request, not a
            // fixed list.
            Assert.Equal(new[] { "Component", "NoSuchTable" }, ShowTips(Connect(new Subscriber()), "Component", "NoSuchTable").Select(result => result.HeaderText));
        }

        [Fact]
        public void SubmittedAdviceWaitsForModeration()
        {
            IPAService client = Connect(new Subscriber());
            Advice advice = new Advice() { Subject = "Registry keys per component", Description = "One key a component." };
            Assert.True(client.SubmitTableAdvice(Token, null, UserAccountType.Google, "MsiEditor", new List<string>() { "Registry" }, advice));
            Assert.False(client.SubmitTableAdvice("unknown-token", null, UserAccountType.Google, "MsiEditor", new List<string>() { "Registry" }, advice));
            FindAdviceResult notModerated = client.GetNotModaratedTableTips(Token, null, UserAccountType.Google, "MsiEditor");
            Assert.Equal("Not moderated tips", notModerated.HeaderText);
            Assert.Contains(notModerated.Tips, tip => tip.Subject == advice.Subject && tip.Id > 3);
            // The submission is not moderated, so Registry still shows only advice 2.
            Assert.Equal(new[] { 2 }, ShowTips(client, "Registry")[0].Tips.Select(tip => tip.Id));
        }

        [Fact]
        public void SubscriberGetsTheTipsUntilItUnsubscribes()
        {
            // This first subscriber aborts its channel without unsubscribing. The push that
            // follows must still reach the live subscriber below, despite the gone one.
            IPAService closedClient = Connect(new Subscriber());
            Assert.True(closedClient.Subscribe());
            ((IClientChannel)closedClient).Abort();
            Subscriber subscriber = new Subscriber();
            IPAService client = Connect(subscriber);
            Assert.True(client.Subscribe());
            List<FindAdviceResult> results = ShowTips(client, "Component", "File");
            // Pushes arrive on a callback, not with the reply, so the test waits up to 5 seconds
            // for one.
            Assert.True(SpinWait.SpinUntil(() => subscriber.Pushed.Count == 1, 5000));
            Assert.Equal(results.Select(result => result.HeaderText), subscriber.Pushed[0].Select(result => result.HeaderText));
            Assert.Equal(results[0].Tips.Select(tip => tip.Id), subscriber.Pushed[0][0].Tips.Select(tip => tip.Id));
            Assert.True(client.Unsubscribe());
            ShowTips(client, "Component");
            // After Unsubscribe there is a short wait so that a stray push would have time to
            // arrive before the count is checked.
            Thread.Sleep(500);
            Assert.Single(subscriber.Pushed);
        }

        [Fact]
        public void RefusedTokenGivesEmptyResults()
        {
            IPAService client = Connect(new Subscriber());
            // A refused token gives default values instead of a fault: permissions with Canview
            // false, an empty table list, and null Tips.
            Assert.False(client.GetUserPermissions("unknown-token", null, UserAccountType.Google).Canview);
            Assert.Empty(client.GetMsiTables(string.Empty, null, UserAccountType.Google));
            Assert.Null(client.GetNotModaratedTableTips("unknown-token", null, UserAccountType.Google, "MsiEditor").Tips);
        }

        [Fact]
        public void UnreachablePasGivesEmptyResults()
        {
            IPAService client = Connect(new Subscriber());
            fixture.StandIn.Stop();
            try
            {
                Assert.Empty(client.GetMsiTables(Token, null, UserAccountType.Google));
                Assert.False(client.GetUserPermissions(Token, null, UserAccountType.Google).Canview);
            }
            finally
            {
                // Start launches a new serving thread, and it runs in finally so that later tests
                // sharing the fixture can reach the back end again.
                fixture.StandIn.Start();
            }
        }
    }
}
