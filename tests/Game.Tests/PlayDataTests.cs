using System.IO;
using Xunit;

public class PlayDataTests
{
	[Fact]
	public void MoneyIsCappedAtItsCeilingAndCanBeSpent()
	{
		PlayerData.InitMoney();
		PlayerData.AddMoney(999000);
		PlayerData.AddMoney(5000);
		Assert.Equal(999999, PlayerData.GetMoney());
		PlayerData.SubMoney(999);
		Assert.Equal(999000, PlayerData.GetMoney());
	}

	[Fact]
	public void EnemyDamageClampsToZeroAndMaxAndBattleBitsTrackEachActor()
	{
		EnemyInstData enemy = new EnemyInstData();
		enemy.Set(1, 2, 3, 100, 5, 0, 42);
		enemy.AddDamage(-50);
		Assert.Equal(100, enemy.m_Life);
		enemy.AddDamage(150);
		Assert.False(enemy.IsAlive());
		enemy.SetBattle(3, true);
		enemy.SetBattle(4, true);
		enemy.SetBattle(3, false);
		Assert.True(enemy.IsBattle());
		enemy.SetBattle(4, false);
		Assert.False(enemy.IsBattle());
	}

	[Fact]
	public void BinaryFileSaveAndLoadRoundTrip()
	{
		string path = Path.Combine(Path.GetTempPath(), "belvarex-" + System.Guid.NewGuid() + ".bin");
		belvarexTest.SaveToBinaryFile(new int[] { 3, 1, 4 }, path);
		Assert.Equal(new int[] { 3, 1, 4 }, (int[])belvarexTest.LoadFromBinaryFile(path));
		File.Delete(path);
	}
}
