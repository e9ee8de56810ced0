using System;
using GalsaNia.BlackMirror;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace BlackMirror.Tests
{
    // A plug-in root for framework tests: the game's update provider on a root object, and the test's own registrations.
    public class TestPlugin : IPluginRoot
    {
        /// <summary>
        /// Not checked for null; a null action throws only when Configure runs.
        /// </summary>
        private readonly Action<IServiceManager> _configure;

        public TestPlugin(Action<IServiceManager> configure)
        {
            _configure = configure;
        }

        public void Configure(IServiceManager services)
        {
            // The game's updater is registered before the test's own registrations, so they can
            // rely on it.
            services.RegisterInstance<IUpdateProvider>(null, new GameObject("# ROOT #").AddComponent<GameUpdater>());
            _configure(services);
        }
    }
}
