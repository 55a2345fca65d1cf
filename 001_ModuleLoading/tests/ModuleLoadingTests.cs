/*
 * Tests the uninitializer's handler order and the handler exception's serialization and text. The
 * first test creates a child AppDomain and builds a HandlerRegistrar inside it through a proxy.
 * That registrar adds handlers that report to a CallRecorder in the parent domain. The test then
 * unloads the child and expects the handlers in reverse order. The second test round-trips the
 * exception through BinaryFormatter, then checks its message, both inner exceptions and the layout
 * of ToString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using ModuleLoading;
using Xunit;

namespace ModuleLoading.Tests
{
    /// <summary>
    /// Lives in the parent domain; handlers in a child domain report to it through a proxy.
    /// </summary>
    public class CallRecorder : MarshalByRefObject
    {
        /// <summary>
        /// Stays in the parent domain, so the recorded names outlive the child domain's unload.
        /// </summary>
        private readonly List<string> calls = new List<string>();

        public void Record(string name)
        {
            calls.Add(name);
        }

        public string[] GetCalls()
        {
            return calls.ToArray();
        }
    }

    /// <summary>
    /// Created inside the child domain, so the handlers land on that domain's uninitializer.
    /// </summary>
    public class HandlerRegistrar : MarshalByRefObject
    {
        public void Register(CallRecorder recorder, string[] names)
        {
            foreach (string name in names)
            {
                // Since C# 5 each iteration's name is captured separately, so each handler records
                // its own name.
                ModuleUninitializer._ModuleUninitializer.AddHandler((sender, e) => recorder.Record(name));
            }
        }
    }

    public class ModuleLoadingTests
    {
        [Fact]
        public void HandlersRunNewestFirstWhenTheirDomainUnloads()
        {
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory };
            // Sharing the base directory lets the child domain load this test assembly to create
            // HandlerRegistrar.
            AppDomain child = AppDomain.CreateDomain("uninitializer", null, setup);
            var recorder = new CallRecorder();
            var registrar = (HandlerRegistrar)child.CreateInstanceAndUnwrap(
                typeof(HandlerRegistrar).Assembly.FullName, typeof(HandlerRegistrar).FullName);

            registrar.Register(recorder, new[] { "first", "second", "third" });
            // Registering must not invoke any handler.
            Assert.Empty(recorder.GetCalls());

            AppDomain.Unload(child);

            Assert.Equal(new[] { "third", "second", "first" }, recorder.GetCalls());
        }

        [Fact]
        public void HandlerExceptionKeepsNestedExceptionThroughSerializationAndToString()
        {
            var original = new ModuleLoadExceptionHandlerException("load failed",
                new InvalidOperationException("primary"), new ArgumentException("nested"));
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, original);
            stream.Position = 0;

            var copy = (ModuleLoadExceptionHandlerException)formatter.Deserialize(stream);

            Assert.Equal("load failed", copy.Message);
            Assert.Equal("primary", Assert.IsType<InvalidOperationException>(copy.InnerException).Message);
            Assert.Equal("nested", Assert.IsType<ArgumentException>(copy.NestedException).Message);
            string text = copy.ToString();
            int primaryStart = text.IndexOf("--- Start of primary exception ---\n" + copy.InnerException);
            int nestedStart = text.IndexOf("--- Start of nested exception ---\n" + copy.NestedException);
            Assert.StartsWith("\n" + typeof(ModuleLoadExceptionHandlerException) + ": load failed\n", text);
            // IndexOf gives -1 when a section is absent, so this requires both sections and
            // primary before nested; the text argument shows the full output on failure.
            Assert.True(primaryStart > 0 && nestedStart > primaryStart, text);
            Assert.EndsWith("--- End of nested exception ---\n", text);
        }
    }
}
