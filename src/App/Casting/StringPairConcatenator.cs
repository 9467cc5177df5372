namespace App.Casting
{
    static class StringPairConcatenator
    {
        public static string ConcatenateStringPair(string first, string second) => first + second;
    }
}
