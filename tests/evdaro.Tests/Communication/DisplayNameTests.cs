/*
 * Checks that the settings show readable names through TypeDescriptor, as a property grid would.
 * It also checks that LocalizableEnumDisplayNameTypeConverter maps enum members to and from the
 * names given by a DisplayNameAttribute subclass. A member without the attribute maps to and from
 * its own name.
 */
using System.ComponentModel;
using evdaro.Communication.Tcp;
using evdaro.Communication.Wpf;
using Xunit;

namespace evdaro.Tests.Communication
{
    public class DisplayNameTests
    {
        /// <summary>
        /// The attribute derives from DisplayNameAttribute, so the converter must also find names
        /// given by subclasses.
        /// </summary>
        [System.AttributeUsage(System.AttributeTargets.All)]
        public class FieldNameAttribute : DisplayNameAttribute
        {
            public FieldNameAttribute(string name) : base(name) { }
        }

        public enum Sport
        {
            [FieldName("Show jumping")] Jumping,
            Dressage
        }

        [Fact]
        public void SettingsShowEvdaroTextsAndEnumsTheirDisplayNames()
        {
            var properties = TypeDescriptor.GetProperties(typeof(TcpServerSettings));
            Assert.Equal("Local port", properties["LocalPort"].DisplayName);
            Assert.Equal("Keep-alive interval (ms)", properties["KeepAliveInterval"].DisplayName);

            var converter = new LocalizableEnumDisplayNameTypeConverter(typeof(Sport));
            Assert.Equal("Show jumping", converter.ConvertToString(Sport.Jumping));
            Assert.Equal("Dressage", converter.ConvertToString(Sport.Dressage));
            Assert.Equal(Sport.Jumping, converter.ConvertFromString("Show jumping"));
            Assert.Equal(Sport.Dressage, converter.ConvertFromString("Dressage"));
        }
    }
}
