using System.Collections.Generic;
using System.Reflection;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>The key table the protocol rests on: ids and the other spellings of keys.</summary>
    public class RobotKeyTests
    {
        [Fact]
        public void Every_key_has_its_own_wire_id_and_its_other_spellings_resolve_to_it()
        {
            var seen = new HashSet<uint>();
            foreach (var field in typeof(BRIRERELKeys).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var key = (BRIRERELKeys)field.GetValue(null);
                if (key == BRIRERELKeys.BRIRERELKeyNone || key == BRIRERELKeys.BRIRERELKeysCount) continue;
                var property = BRIRERELKeyHelper.GetKeyProperty(key);
                Assert.NotNull(property);
                Assert.Equal(key, BRIRERELKeyHelper.GetKeyByKeyValue(property.Value));
                if (field.IsDefined(typeof(KeyPropertyAttribute), false)) Assert.True(seen.Add(property.Value), field.Name);
            }
            Assert.True(BRIRERELKeyHelper.HasAccessType(BRIRERELKeys.ConnectionState, KeyAccessType.AccessType_Read));
        }
    }
}
