using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MarcTron.Plugin;
using Phone;
using RaldeTro;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RaldeTro.Tests
{
    /// <summary>
    /// Each test starts the real App on the phone stand-in, with preferences of its own, and reads
    /// what the phone printed. App's settings are put back afterwards.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        readonly Dictionary<FieldInfo, object> _settings =
            typeof(App).GetFields(BindingFlags.Public | BindingFlags.Static).ToDictionary(f => f, f => f.GetValue(null));
        readonly TextWriter _console = Console.Out;
        readonly StringWriter _output = new StringWriter();
        readonly string _preferences = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        readonly string _dataFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

        protected PhoneHost Phone { get; private set; }

        protected AppTest()
        {
            Environment.SetEnvironmentVariable("PHONE_PREFERENCES", _preferences);
            Console.SetOut(_output);
        }

        protected PhoneHost Start(string dataFile = null) => Phone = PhoneHost.Start(dataFile);

        /// <summary>A radio API data file of the test's own, with this text.</summary>
        protected string DataFile(string text)
        {
            File.WriteAllText(_dataFile, text);
            return _dataFile;
        }

        /// <summary>The loaded interstitial is shown and closed elsewhere, so none is loaded.</summary>
        protected void UseUpInterstitial()
        {
            CrossMTAdmob.Current.ShowInterstitial();
            Phone.Loop.RunUntilIdle();
            Output();
        }

        /// <summary>What the phone printed since the last call.</summary>
        protected string Output()
        {
            var text = _output.ToString();
            _output.GetStringBuilder().Clear();
            return text;
        }

        public void Dispose()
        {
            Phone?.Dispose();
            Console.SetOut(_console);
            foreach (var setting in _settings)
                setting.Key.SetValue(null, setting.Value);
            Environment.SetEnvironmentVariable("PHONE_OFFLINE", null);
            File.Delete(_preferences);
            File.Delete(_dataFile);
        }
    }
}
