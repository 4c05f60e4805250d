using Xunit;

// The app's state is static (ViewModelLocator, the settings store, the Dropbox client).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
