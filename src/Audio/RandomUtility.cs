namespace Audio
{
	public static class RandomUtility
	{
		/// <summary>
		/// An index picked with chance weight / total weight (negative weights count as 0); with no
		/// positive weight every index is equally likely.
		/// </summary>
		public static int WeightedRandom(int[] weights)
		{
			int total = 0;
			foreach(int weight in weights)
			{
				total += UnityEngine.Mathf.Max(weight, 0);
			}
			if(total <= 0)
			{
				return UnityEngine.Random.Range(0, weights.Length);
			}

			int pick = UnityEngine.Random.Range(0, total);
			for(int i = 0; i < weights.Length; i++)
			{
				pick -= UnityEngine.Mathf.Max(weights[i], 0);
				if(pick < 0)
				{
					return i;
				}
			}
			return weights.Length - 1;
		}
	}
}
