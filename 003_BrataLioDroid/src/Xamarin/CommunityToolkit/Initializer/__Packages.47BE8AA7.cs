namespace Xamarin.CommunityToolkit.Initializer {
    /// <summary>
    ///     Initializes the Xamarin Community Toolkit.
    /// </summary>
    internal sealed class XCTInitCaller {
        /// <summary>
        ///     Initializes the Xamarin Community Toolkit.
        /// </summary>
        public void CallInit ()
        {
            global::Xamarin.CommunityToolkit.Helpers.XCT.Init ();
        }
    }
}
