using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVo.Library;

/// <summary>
/// Sequence and byte array helpers.
/// </summary>
public static class SequenceExtension
{
    public static bool NullOrEmpty<T>(this IEnumerable<T> sequence) => sequence == null || !sequence.Any();

    /// <summary>The items at indices 1, 3, 5 ...</summary>
    public static IEnumerable<T> ElementsAtOddIndices<T>(this IEnumerable<T> sequence)
        => sequence.Where((_item, _index) => _index % 2 == 1);

    public static string JoinWithSpace(this IEnumerable<string> texts) => string.Join(" ", texts);

    public static bool InsensitivelyContains(this IEnumerable<string> texts, string text)
        => texts.Any(_text => _text.InsensitivelyEquals(text));

    public static void EnqueueRange<T>(this Queue<T> queue, IEnumerable<T> items)
    {
        foreach (var item in items)
            queue.Enqueue(item);
    }

    /// <summary>Each byte as two hex digits.</summary>
    public static string[] ByteArrayToStrings(this byte[] bytes) => bytes.Select(_b => _b.ToString("X2")).ToArray();

    /// <summary>
    /// The bytes as hex separated by spaces, width bytes a line, each with "0x" if asked.
    /// </summary>
    public static string ByteArrayToString(this byte[] bytes, int width = 16, bool withLeadingHexPrefix = false)
    {
        var prefix = withLeadingHexPrefix ? "0x" : "";
        var lines = bytes.Select((_b, _i) => new { Line = _i / Math.Max(1, width), Text = prefix + _b.ToString("X2") })
                         .GroupBy(_x => _x.Line, _x => _x.Text)
                         .Select(_line => string.Join(" ", _line));
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>The first two bytes as a 16-bit value, low byte first when littleEndian.</summary>
    public static ushort ToUInt16(this byte[] bytes, bool littleEndian)
        => littleEndian ? (ushort)(bytes[0] | bytes[1] << 8) : (ushort)(bytes[0] << 8 | bytes[1]);

    public static bool NotEmpty<T>(this IEnumerable<T> sequence) => !sequence.NullOrEmpty();

    /// <summary>
    /// Throws the collected exceptions together, in the order collected, as one
    /// Exceptions.FIFOedException; nothing when there are none.
    /// </summary>
    public static void ThrowIfNotEmpty(this IEnumerable<Exception> exceptions)
    {
        if (exceptions.NotEmpty())
            throw new TelneVo.Exceptions.FIFOedException(exceptions);
    }

    /// <summary>The number of items; 0 for null.</summary>
    public static int SafeCount<T>(this IEnumerable<T> sequence) => sequence == null ? 0 : sequence.Count();

    public static void ForEach<T>(this IEnumerable<T> sequence, Action<T> action)
    {
        foreach (var item in sequence.ToArray())
            action(item);
    }

    public static string JoinWithComma<T>(this IEnumerable<T> items) => string.Join(", ", items);

    /// <summary>The items joined with separator between them.</summary>
    public static string Join<T>(this IEnumerable<T> items, string separator) => string.Join(separator, items);

    /// <summary>The items that are not null.</summary>
    public static IEnumerable<T> NotNull<T>(this IEnumerable<T> sequence) where T : class => sequence.Where(_item => _item != null);

    /// <summary>A copy of items cut or zero-padded to length items.</summary>
    public static T[] Resize<T>(this IEnumerable<T> items, int length)
    {
        var array = items.ToArray();
        var copy = new T[length];
        Array.Copy(array, copy, Math.Min(length, array.Length));
        return copy;
    }

    /// <summary>
    /// bytes made length long at their most significant end (the end when littleEndian, else the
    /// start): cut there, or padded there with zeros.
    /// </summary>
    public static byte[] Resize(this IEnumerable<byte> bytes, int length, bool littleEndian)
    {
        var array = bytes.ToArray();
        var lsbFirst = littleEndian ? array : array.Reverse().ToArray();
        var resized = lsbFirst.Take(length).Concat(Enumerable.Repeat((byte)0, Math.Max(0, length - lsbFirst.Length))).ToArray();
        return littleEndian ? resized : resized.Reverse().ToArray();
    }

    /// <summary>
    /// The value of the first pair whose key is key, without regard to case; default when none is.
    /// </summary>
    public static T ValueOf<T>(this IEnumerable<KeyValuePair<string, T>> pairs, string key)
    {
        foreach (var pair in pairs)
            if (string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase))
                return pair.Value;
        return default(T);
    }
}
