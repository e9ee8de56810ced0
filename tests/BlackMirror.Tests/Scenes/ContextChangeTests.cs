using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Scenes
{
    public class ContextChangeTests : IDisposable
    {
        private const string Logic = @"<package name=""core"">
  <asset id=""chp_c01_intro""><component type=""ContextProvider""/><property name=""Layer"">chapter</property></asset>
  <asset id=""loc_hall""><component type=""ContextProvider""/><property name=""Layer"">location</property></asset>
</package>";

        private readonly SceneData _data = new SceneData();

        public void Dispose()
        {
            _data.Dispose();
        }

        // The location's scenes are engine content: the change runs up to the load of the scene "empty" and
        // stops there, as the code's coroutine ends on the missing scene.
        [Fact]
        public void ChangeOfLocationSetsRichPresenceFadesOutAndAppliesTheContextsUpToTheMissingEmptyScene()
        {
            _data.Write("logic/core.xml", Logic);
            _data.Start();
            _data.LoadLogic();
            var fader = SceneData.AddScreenFader();
            var game = (DefaultGameControl)ServiceLocator.GetService<IGameControl>();
            var pool = ServiceLocator.GetService<AssetPool>();
            var changes = new List<string>();
            ServiceLocator.GetService<IMessageBus>().Subscribe<CurrentContextChangingMessage>(m => changes.Add(m.NewContextId));
            ServiceLocator.GetService<IMessageBus>().Subscribe<CurrentContextChangedMessage>(m => changes.Add("changed " + m.NewContextId));

            game.SetCurrentContext(pool.GetComponentById<IContextProvider>("chp_c01_intro"));
            var change = game.SetCurrentContext(pool.GetComponentById<IContextProvider>("loc_hall"));
            Frames.Until(() => GameStart.Log.Any(l => l.StartsWith("Scene 'empty' couldn't be loaded")));
            Frames.Run(30);

            Assert.Contains("[kAPT] Rich presence: chapter_1", GameStart.Log);
            Assert.Equal(Color.black, fader.color);
            Assert.Equal(new[] { "chp_c01_intro", "loc_hall" }, changes);
            Assert.Equal(new[] { "chp_c01_intro", "loc_hall" }, game.CurrentContexts.Select(c => c.Owner.Id));
            Assert.False(change.IsDone);
        }
    }
}
