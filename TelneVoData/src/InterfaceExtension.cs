using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Data;

/// <summary>
/// Helpers over the data model's interfaces.
/// </summary>
public static class InterfaceExtension
{
    /// <summary>The element's present value as hex.</summary>
    public static string GetBitValueHexString(IRegisterOrBit element)
    {
        return IBitwiseOperableExtension.GetBitValueHexString(element, element.IntValue);
    }
    /// <summary>The one element named name, without regard to case; null when none is.</summary>
    public static T NamedSingle<T>(this IEnumerable<T> elements, string name) where T : INameable
    {
        return elements.SingleOrDefault(_element => _element.Name.InsensitivelyEquals(name));
    }
    public static IEnumerable<string> Names<T>(this IEnumerable<T> elements) where T : INameable
        => elements.Select(_element => _element.Name);

    public static bool HasName(this INameable element)
    {
        return element.Name.IsMeaningful();
    }
    /// <summary>The elements that are not Secret.</summary>
    public static IEnumerable<T> Visible<T>(this IEnumerable<T> elements) where T : IHideable
    {
        return elements.Where(_element => !_element.Secret);
    }
    /// <summary>The elements shown to every user: the same as Visible().</summary>
    public static IEnumerable<T> Public<T>(this IEnumerable<T> elements) where T : IHideable
    {
        return elements.Visible();
    }
    public static bool HasChildren(this IHasChildren element)
    {
        return element.NumberOfChildren > 0;
    }
    /// <summary>The address as hex with one digit per started 4 address bits, e.g. "0x6C".</summary>
    public static string GetAddressHexString(this IAddressable element)
    {
        return "0x" + element.Address.HexString(element.AddressBitWidth);
    }
}
