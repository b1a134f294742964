/*
 * Runs the storage check scene frame by frame and reads what it prints to the console. It then
 * calls ServerManager's storage methods one after another against the test backend. Reply turns
 * each callback-style call into a blocking one, so each step sees the result of the step before.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Checks {
    // The storage check scene as the host builds it, and ServerManager's storage calls.
    public class CheckTests {

        /// <summary>
        /// T must be a class so that null can mean no reply yet. A call whose callback never runs,
        /// or passes null, fails with "no reply" once RunUntil's limit of 20 is spent.
        /// </summary>
        static T Reply<T>(Action<Action<T>> call) where T : class {
            T reply = null;
            call(r => reply = r);
            Assert.True(EngineHost.RunUntil(() => reply != null, 20), "no reply");
            return reply;
        }

        [Fact]
        public void StorageCheckSceneRunsItsScheduleWithEveryCallSucceeding() {
            TestBackend.Start();
            EngineHost.Reset();
            Scenes.Register();
            var log = new StringWriter();
            var console = Console.Out;
            // TextWriter.Synchronized lets writes from any thread land whole. The finally block
            // restores the real console even when a frame throws.
            Console.SetOut(TextWriter.Synchronized(log));
            try {
                EngineHost.LoadScene(Scenes.Index("StorageTest"));
                // Fixed frames, paced so that the server's replies land between the timed steps.
                while (!log.ToString().Contains("DeleteAllDocuments callback") && Time.time < 40) {
                    EngineHost.Frame(EngineHost.FixedStep);
                    Thread.Sleep(5);
                }
            } finally {
                Console.SetOut(console);
            }
            string text = log.ToString();
            Assert.Empty(EngineHost.Errors);
            // Each logged reply holds " => {", so this counts exactly 19 logged replies.
            Assert.Equal(19, Regex.Matches(text, " => \\{").Count);
            Assert.DoesNotContain("\"success\":false", text);
            Assert.Contains("criteria:{\"$or\":[{\"$and\":[{\"Name\":\"Jordan\"}", text);

            Assert.True(Commands.Click("Hit"));
            Assert.Equal("hit", UnityEngine.Object.FindObjectOfType<Animator>().playingState);
        }

        [Fact]
        public void ServerManagerInsertsFindsAndSavesAGameState() {
            TestBackend.Start();
            EngineHost.Reset();
            var server = Singleton<ServerManager>.Instance;
            var defaults = Reply<Caldenia.Services.FindDocumentsResponse>(server.GetUserDefaultGameState);
            Assert.Equal("Default", (string)((JObject)defaults.Documents.Single()).SelectToken("Player.Name"));

            // A fresh name, so the first lookup is empty even when storage still holds documents
            // from earlier tests.
            string name = "c" + Guid.NewGuid().ToString("N");
            Assert.Empty(Reply<Caldenia.Services.FindDocumentsResponse>(r => server.CheckIfUserAlreadyExists(name, r)).Documents);
            var state = new GameState { Player = new Player { Name = name } };
            string id = Reply<Caldenia.Services.InsertDocumentResponse>(r => server.InsertNew(state, r)).Id;
            Assert.Single(Reply<Caldenia.Services.FindDocumentsResponse>(r => server.CheckIfUserAlreadyExists(name, r)).Documents);

            // Saves under the current player's id, as the game does.
            string kept = GameState.Instance.Id;
            GameState.Instance.Id = id;
            state.Player.TotalScore = 42;
            try {
                Assert.True(Reply<Caldenia.Services.ServiceResponse>(r => server.SaveUserGameState(state, r)).IsSuccess);
            } finally {
                // Restored in finally so later code keeps the player's own id even if the save
                // fails.
                GameState.Instance.Id = kept;
            }
            var found = (JObject)Reply<Caldenia.Services.FindDocumentResponse>(r => server.GetUserGameState(id, r)).Document;
            Assert.Equal(42, (int)found.SelectToken("Player.TotalScore"));
            Assert.Equal(name, (string)found.SelectToken("Player.Name"));
        }
    }
}
