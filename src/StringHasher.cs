/// <summary>
/// Folds each UTF-16 char into a 32-bit hash by xor then multiply; a null string gives 0.
/// </summary>
internal static class StringHasher
{
	internal static uint ComputeFnv1aHash(string text)
	{
		uint hash = 0;

		if(text != null)
		{
			hash = 2166136261;
			for(int i = 0; i < text.Length; i++)
			{
				hash = (text[i] ^ hash) * 16777619u;
			}
		}

		return hash;
	}
}
