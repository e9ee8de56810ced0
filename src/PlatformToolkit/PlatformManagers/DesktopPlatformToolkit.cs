/*
 * Builds the desktop input, storage, user and statistics modules over Unity's persistent data path
 * and hands them out through the base properties. Asking for DRM makes construction throw. Update
 * reports the toolkit and its stored entries to the game once, on its first call. On every call it
 * then drives the storage and statistics modules.
 */
using System;
using System.IO;
using GalsaNia.PlatformToolkit.Statistics;
using GalsaNia.PlatformToolkit.Storage;
using GalsaNia.PlatformToolkit.User;

namespace GalsaNia.PlatformToolkit.PlatformManagers
{
    public class DesktopPlatformToolkit : AbstractPlatformToolkit
    {
        private readonly IPlatformControl _control;
        private readonly DesktopInputManager _input;
        private readonly DesktopStorageModule _storage;
        private readonly DesktopUserManager _user;
        private readonly DesktopStatisticsManager _statistics;
        /// <summary>
        /// Set by the first Update so that the initialization report happens once.
        /// </summary>
        private bool _reported;

        public DesktopPlatformToolkit(IPlatformControl control, PlatformSettings settings)
        {
            // Checked before anything is built, so asking for DRM builds no modules, and the
            // caller gets NotSupportedException after the log line.
            if (settings.UseDrm)
            {
                control.Log("DRM was asked for, but the desktop toolkit has no DRM service");
                throw new NotSupportedException("The desktop platform toolkit has no DRM service.");
            }

            _control = control;

            var path = UnityEngine.Application.persistentDataPath;
            _input = new DesktopInputManager();
            _storage = new DesktopStorageModule(control, settings, path);
            _user = new DesktopUserManager(control);
            // Gives a path such as <data path>/statistics/statistics.txt; the manager reads that
            // file while it is constructed.
            _statistics = new DesktopStatisticsManager(control, Path.Combine(Path.Combine(path, "statistics"), "statistics.txt"));

            control.Log("Desktop toolkit built for " + settings.GameLongName + ", storage in " + path);
        }

        public override AbstractInputManager Input
        {
            get { return _input; }
        }

        public override AbstractStorageModule Storage
        {
            get { return _storage; }
        }

        public override AbstractUserManager User
        {
            get { return _user; }
        }

        public override AbstractStatisticsManager Statistics
        {
            get { return _statistics; }
        }

        public override void Update()
        {
            // reported on the first frame, when the game holds the toolkit
            if (!_reported)
            {
                // Set before the callbacks, so if one of them throws, the report isn't repeated on
                // the next call.
                _reported = true;
                _control.ToolkitInitialized();
                // Runs between the two callbacks, so whatever it reports comes after
                // ToolkitInitialized and before ToolkitDataUpdated.
                _storage.ReportEntries();
                _control.ToolkitDataUpdated();
            }

            // Runs on every call, the first included, after the one-time report.
            _storage.Update();
            _statistics.Update();
        }
    }
}
