// Stand-in for Windows.UI.Xaml.Markup (WinRT): the XAML type-metadata interfaces.
using System;

namespace Windows.UI.Xaml.Markup
{
    public interface IXamlType
    {
        bool IsConstructible { get; }
    }

    public interface IXamlMetadataProvider
    {
        IXamlType GetXamlType(Type type);

        IXamlType GetXamlType(string fullName);
    }
}
