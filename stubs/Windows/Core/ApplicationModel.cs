// Stand-in for Windows.ApplicationModel (WinRT): package, lifecycle, activation, resources and store licences.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using System.Xml.Linq;
using Windows.Foundation;
using Windows.Globalization;
using Windows.Storage;

namespace Windows.ApplicationModel
{
    public static class DesignMode
    {
        public static bool DesignModeEnabled => false;
    }

    public sealed class Package
    {
        private static readonly Package current = new Package(new PackageId("{" + Guid.Empty + "}"));

        internal Package(PackageId id)
        {
            Id = id;
        }

        public static Package Current => current;

        public PackageId Id { get; }

        public StorageFolder InstalledLocation => new StorageFolder(AppContext.BaseDirectory);
    }

    public sealed class PackageId
    {
        internal PackageId(string productId)
        {
            ProductId = productId;
        }

        public string ProductId { get; }
    }

    public sealed class SuspendingEventArgs
    {
        public SuspendingEventArgs(SuspendingOperation suspendingOperation)
        {
            SuspendingOperation = suspendingOperation;
        }

        public SuspendingOperation SuspendingOperation { get; }
    }

    public sealed class SuspendingOperation
    {
        private readonly List<SuspendingDeferral> deferrals = new List<SuspendingDeferral>();

        internal SuspendingOperation()
        {
        }

        public SuspendingDeferral GetDeferral()
        {
            var deferral = new SuspendingDeferral();
            lock (deferrals)
            {
                deferrals.Add(deferral);
            }
            return deferral;
        }

        internal Task WhenDeferralsComplete()
        {
            lock (deferrals)
            {
                return Task.WhenAll(deferrals.Select(d => d.Completion.Task).ToList());
            }
        }
    }

    public sealed class SuspendingDeferral
    {
        internal readonly TaskCompletionSource<bool> Completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public void Complete()
        {
            Completion.TrySetResult(true);
        }
    }
}

namespace Windows.ApplicationModel.Activation
{
    public enum ActivationKind
    {
        Launch = 0,
        Protocol = 4
    }

    public enum ApplicationExecutionState
    {
        NotRunning = 0,
        Terminated = 3
    }

    public interface IActivatedEventArgs
    {
        ActivationKind Kind { get; }

        ApplicationExecutionState PreviousExecutionState { get; }
    }

    public sealed class LaunchActivatedEventArgs : IActivatedEventArgs
    {
        public LaunchActivatedEventArgs(string arguments, string tileId, ApplicationExecutionState previousExecutionState)
        {
            Arguments = arguments ?? "";
            TileId = tileId ?? "App";
            PreviousExecutionState = previousExecutionState;
        }

        public string Arguments { get; }

        public string TileId { get; }

        public ActivationKind Kind => ActivationKind.Launch;

        public ApplicationExecutionState PreviousExecutionState { get; }
    }

    public sealed class ProtocolActivatedEventArgs : IActivatedEventArgs
    {
        public ProtocolActivatedEventArgs(Uri uri, ApplicationExecutionState previousExecutionState)
        {
            Uri = uri;
            PreviousExecutionState = previousExecutionState;
        }

        public Uri Uri { get; }

        public ActivationKind Kind => ActivationKind.Protocol;

        public ApplicationExecutionState PreviousExecutionState { get; }
    }
}

namespace Windows.ApplicationModel.Resources
{
    public sealed class ResourceLoader
    {
        private static readonly ConcurrentDictionary<string, Dictionary<string, string>> Files = new ConcurrentDictionary<string, Dictionary<string, string>>();
        private readonly Dictionary<string, string> strings;

        public ResourceLoader()
        {
            var languages = new[] { ApplicationLanguages.PrimaryLanguageOverride, CultureInfo.CurrentUICulture.Name, "en-US" };
            var root = Path.Combine(AppContext.BaseDirectory, "Strings");
            var folders = Directory.Exists(root) ? Directory.GetDirectories(root).Select(Path.GetFileName).ToList() : new List<string>();
            var folder = languages.Where(l => !string.IsNullOrEmpty(l)).Select(l => l.Replace('_', '-'))
                .Select(l => folders.FirstOrDefault(f => string.Equals(f, l, StringComparison.OrdinalIgnoreCase))
                    ?? folders.FirstOrDefault(f => f.Split('-')[0].Equals(l.Split('-')[0], StringComparison.OrdinalIgnoreCase)))
                .FirstOrDefault(f => f != null);
            strings = folder == null ? new Dictionary<string, string>() : Files.GetOrAdd(Path.Combine(root, folder, "Resources.resw"), Load);
        }

        public string GetString(string resource)
        {
            return strings.TryGetValue(resource.Replace('/', '.'), out var value) ? value : "";
        }

        private static Dictionary<string, string> Load(string file)
        {
            if (!File.Exists(file))
            {
                return new Dictionary<string, string>();
            }
            return XDocument.Load(file).Root.Elements("data")
                .GroupBy(e => (string)e.Attribute("name"))
                .ToDictionary(g => g.Key, g => (string)g.Last().Element("value") ?? "");
        }
    }
}

namespace Windows.ApplicationModel.Store
{
    public static class CurrentApp
    {
        private static readonly LicenseInformation licenseInformation = new LicenseInformation();

        public static LicenseInformation LicenseInformation => licenseInformation;

        public static IAsyncOperation<ListingInformation> LoadListingInformationAsync()
        {
            return AsyncInfo.Run(token => Task.FromResult(new ListingInformation()));
        }

        public static IAsyncOperation<PurchaseResults> RequestProductPurchaseAsync(string productId)
        {
            return AsyncInfo.Run(token => Task.FromResult(new PurchaseResults()));
        }

        public static void SetProductLicense(string productId, bool isActive)
        {
            licenseInformation.ProductLicenses.Licenses[productId] = new ProductLicense(productId, isActive);
        }
    }

    public sealed class LicenseInformation
    {
        internal LicenseInformation()
        {
        }

        public ProductLicenseMapView ProductLicenses { get; } = new ProductLicenseMapView();
    }

    public sealed class ProductLicenseMapView
    {
        internal readonly ConcurrentDictionary<string, ProductLicense> Licenses = new ConcurrentDictionary<string, ProductLicense>();

        internal ProductLicenseMapView()
        {
        }

        public ProductLicense this[string productId] => Licenses.TryGetValue(productId, out var license) ? license : new ProductLicense(productId, false);
    }

    public sealed class ProductLicense
    {
        internal ProductLicense(string productId, bool isActive)
        {
            ProductId = productId;
            IsActive = isActive;
        }

        public string ProductId { get; }

        public bool IsActive { get; }
    }

    public sealed class ListingInformation
    {
        internal ListingInformation()
        {
        }
    }

    public sealed class PurchaseResults
    {
        internal PurchaseResults()
        {
        }
    }
}

