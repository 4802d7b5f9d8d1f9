// Stand-in for the outside NBidi library: LogicalToVisual reverses right-to-left runs (with the spaces
// between their words); left-to-right text comes back unchanged.
using System.Text;

namespace NBidi
{
	public class NBidi
	{
		public static string LogicalToVisual(string logical)
		{
			StringBuilder visual = new StringBuilder();
			int i = 0;
			while(i < logical.Length)
			{
				if(!IsRtl(logical[i]))
				{
					visual.Append(logical[i++]);
					continue;
				}
				int end = i;
				for(int j = i; j < logical.Length && (IsRtl(logical[j]) || logical[j] == ' '); j++)
				{
					if(IsRtl(logical[j])) end = j;
				}
				for(int j = end; j >= i; j--) visual.Append(logical[j]);
				i = end + 1;
			}
			return visual.ToString();
		}

		static bool IsRtl(char c)
		{
			return (c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
		}
	}
}
