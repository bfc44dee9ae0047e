using System.Collections.Generic;
using BurnStub;
using GrapeCity.Bootstrapper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GrapeCity.Bootstrapper.Tests
{
    /// <summary>
    /// Does Burn's part for a test: the engine stand-in with the bundle's own variables, and the
    /// application created through the factory and started up to its Detect.
    /// </summary>
    internal static class Host
    {
        internal static BurnEngine Engine(params StubPackage[] packages)
        {
            var engine = new BurnEngine(packages);
            engine.Variables["VCx64Exist"] = 1L;
            engine.Variables["VCConfirmExist"] = 0L;
            engine.Variables["VC2013x64Exist"] = 1L;
            return engine;
        }

        internal static GCBootstrapperApplication Start(BurnEngine engine)
        {
            var application = (GCBootstrapperApplication)engine.CreateApplication();
            application.Start();
            return application;
        }

        /// <summary>
        /// Records every page the view model moves to.
        /// </summary>
        internal static List<ViewTypeEnum> Pages(ViewModel viewModel)
        {
            var pages = new List<ViewTypeEnum>();
            viewModel.ViewChange += (sender, e) => pages.Add(e.NewView);
            return pages;
        }
    }
}
