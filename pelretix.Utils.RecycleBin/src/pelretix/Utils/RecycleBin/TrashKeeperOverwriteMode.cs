/*
 * Names four overwrite modes; each non-zero value is its own bit.
 */
namespace pelretix.Utils.RecycleBin
{
	public enum TrashKeeperOverwriteMode : uint
	{
		None = 0u,
		FillRandom = 1u,
		Fill0x00 = 2u,
		Fill0xFF = 4u
	}
}
