/*
 * Checks slot-scoped values: they are stored under per-slot PlayerPrefs keys, an explicit slot
 * argument overrides the current slot, the values survive a restart, and a read from an empty slot
 * returns the default.
 */
using UnityEngine;
using Xunit;

public class PersistenceTests : GameTest
{
	[Fact]
	public void SlotValuesAreKeptPerSlotAndOutliveARestart()
	{
		Persistence.Instance.SetSlot(2);
		Persistence.Instance.SetIntInSlot("stars", 7);
		Persistence.Instance.SetFloatInSlot("money", 12.5f, 1);
		Persistence.Instance.SetStringInSlot("bodyType", "Pearl");
		Assert.True(PlayerPrefs.HasKey("slot_2_stars"));

		Restart();

		Assert.Equal(7, Persistence.Instance.GetIntInSlot("stars", 2));
		Assert.Equal(0, Persistence.Instance.GetIntInSlot("stars", 1));
		Assert.Equal(12.5f, Persistence.Instance.GetFloatInSlot("money", 1));
		Assert.Equal("Pearl", Persistence.Instance.GetStringInSlot("bodyType", 2));
		Assert.Equal("Quartz", Persistence.Instance.GetStringInSlot("bodyType", 0, "Quartz"));
	}
}
