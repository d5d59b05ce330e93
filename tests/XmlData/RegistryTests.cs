/*
 * Checks the two static registries: FunctionManager, which maps a key to an action and runs it on
 * Execute, and PropertyManager, which passes a name to its UpdataParams and UpdateDisplayStatus
 * subscribers only while that name is registered. Both keep state across tests, so each test uses
 * fresh GUID keys and the property test detaches its handlers in a finally block.
 */
using System;
using Apps.Data;
using Xunit;

namespace Tests.XmlData
{
    public class FunctionManagerTests
    {
        [Fact]
        public void ExecuteRunsTheFirstActionRegisteredUnderTheKey()
        {
            string key = Guid.NewGuid().ToString();
            int first = 0, second = 0;
            FunctionManager.Register(key, () => first++);
            // A second registration under the same key is expected not to replace the first, so
            // only the first action runs.
            FunctionManager.Register(key, () => second++);

            FunctionManager.Execute(key);

            Assert.Equal(1, first);
            Assert.Equal(0, second);
        }

        [Fact]
        public void ExecuteRunsAGenericRegistrationWithTheDefaultValue()
        {
            string key = Guid.NewGuid().ToString();
            int calls = 0;
            // Starts at -1 so the assert can tell the default int 0 passed by Execute apart from a
            // value never set.
            int received = -1;
            FunctionManager.Register<int>(key, v => { calls++; received = v; });

            FunctionManager.Execute(key);

            Assert.Equal(1, calls);
            Assert.Equal(0, received);
        }

        [Fact]
        public void ExecuteThrowsForAKeyThatIsNotOrNoLongerRegistered()
        {
            string key = Guid.NewGuid().ToString();
            Assert.Throws<Exception>(() => FunctionManager.Execute(key));

            FunctionManager.Register(key, () => { });
            FunctionManager.UnRegister(key);
            Assert.Throws<Exception>(() => FunctionManager.Execute(key));
        }
    }

    public class PropertyManagerTests
    {
        [Fact]
        public void OnlyRegisteredNamesReachTheSubscribers()
        {
            string name = Guid.NewGuid().ToString();
            string other = Guid.NewGuid().ToString();
            int updates = 0;
            string shown = null;
            // The handlers ignore other names, since the static events may also fire for
            // registrations made elsewhere.
            Action<string> onUpdate = n => { if (n == name || n == other) updates++; };
            Action<string, string> onDisplay = (n, v) => { if (n == name || n == other) shown = n + "=" + v; };
            PropertyManager.UpdataParams += onUpdate;
            PropertyManager.UpdateDisplayStatus += onDisplay;
            try
            {
                PropertyManager.Register(name);
                PropertyManager.Execute(name);
                PropertyManager.DisplayExecute(name, "1");
                PropertyManager.Execute(other);
                PropertyManager.DisplayExecute(other, "2");

                Assert.Equal(1, updates);
                Assert.Equal(name + "=1", shown);

                PropertyManager.UnRegister(name);
                // Unlike FunctionManager, an unregistered name is expected to be skipped silently
                // rather than throw.
                PropertyManager.Execute(name);
                Assert.Equal(1, updates);
            }
            finally
            {
                PropertyManager.UpdataParams -= onUpdate;
                PropertyManager.UpdateDisplayStatus -= onDisplay;
            }
        }
    }
}
