using System;
using System.Runtime.CompilerServices;
using Melrotia.Localization;
using NorleRio.Shared;
using Xunit;

namespace BelteLor.Tests
{
	public class LibraryTests
	{
		[Fact]
		public void StrongCacheKeepsTheFirstBytesOfAnIdUntilCleared()
		{
			var cache = new StrongMemoryDataCache();
			byte[] first = { 1, 2 };
			cache.Put("a", first);
			cache.Put("a", new byte[] { 3 });
			GC.Collect();
			Assert.Same(first, cache.Get("a"));
			Assert.Null(cache.Get("b"));
			cache.Clear();
			Assert.Null(cache.Get("a"));
		}

		[Fact]
		public void WeakCacheKeepsBytesOnlyWhileTheyAreUsed()
		{
			var cache = new WeakMemoryDataCache();
			byte[] kept = { 1, 2 };
			cache.Put("kept", kept);
			PutUnused(cache, "unused");
			PutUnused(cache, "again");
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Assert.Same(kept, cache.Get("kept"));
			Assert.Null(cache.Get("unused"));
			cache.Put("again", kept);
			Assert.Same(kept, cache.Get("again"));
			cache.Clear();
			Assert.Null(cache.Get("kept"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void PutUnused(WeakMemoryDataCache cache, string id)
		{
			cache.Put(id, new byte[1000]);
		}

		[Fact]
		public void ParameterValueGivesItsTypedValue()
		{
			var pv = new ParameterValue<int>(7);
			int value = pv;
			Assert.Equal(7, value);
		}
	}
}
