/*
 * Returns the numbered text entries 744 through 819, with one static accessor per entry. Each
 * accessor returns the string already held in the Cache slot with its own number. When that slot
 * is null, it calls anu with the entry number, a start offset and a length. The offsets form one
 * unbroken run, because each entry starts exactly where the previous one ends. No state is kept
 * here beyond the shared Cache, so the accessors can be called in any order and any number of
 * times.
 */
namespace Resources2
{
	internal partial class Literals
	{
		/// <summary>
		/// Returns entry 744. Every accessor below follows the same shape, passing anu the entry
		/// number, a start offset and a length; here those are 744, 15947 and 7.
		/// </summary>
		public static string GetString744()
		{
			// The ?? operator calls anu only while Cache[744] is null. Once the slot holds a
			// string, that string is returned directly and the arguments to anu are never
			// evaluated.
			return Cache[744] ?? anu(744, 15947, 7);
		}

		public static string GetString745()
		{
			return Cache[745] ?? anu(745, 15954, 16);
		}

		public static string GetString746()
		{
			return Cache[746] ?? anu(746, 15970, 27);
		}

		public static string GetString747()
		{
			// This is the shortest span in the block. It starts at 15997 with length 2, and 15997
			// + 2 = 15999 is exactly the start passed for entry 748.
			return Cache[747] ?? anu(747, 15997, 2);
		}

		public static string GetString748()
		{
			return Cache[748] ?? anu(748, 15999, 10);
		}

		public static string GetString749()
		{
			return Cache[749] ?? anu(749, 16009, 6);
		}

		public static string GetString750()
		{
			return Cache[750] ?? anu(750, 16015, 3);
		}

		public static string GetString751()
		{
			return Cache[751] ?? anu(751, 16018, 8);
		}

		public static string GetString752()
		{
			return Cache[752] ?? anu(752, 16026, 13);
		}

		public static string GetString753()
		{
			// The run stays contiguous here: entry 752 starts at 16026 with length 13, giving
			// 16039, which is this entry's start. This entry's own 14 then leads to 16053 for
			// entry 754.
			return Cache[753] ?? anu(753, 16039, 14);
		}

		public static string GetString754()
		{
			return Cache[754] ?? anu(754, 16053, 3);
		}

		public static string GetString755()
		{
			return Cache[755] ?? anu(755, 16056, 12);
		}

		public static string GetString756()
		{
			return Cache[756] ?? anu(756, 16068, 10);
		}

		public static string GetString757()
		{
			return Cache[757] ?? anu(757, 16078, 3);
		}

		public static string GetString758()
		{
			return Cache[758] ?? anu(758, 16081, 5);
		}

		public static string GetString759()
		{
			return Cache[759] ?? anu(759, 16086, 14);
		}

		public static string GetString760()
		{
			return Cache[760] ?? anu(760, 16100, 13);
		}

		public static string GetString761()
		{
			return Cache[761] ?? anu(761, 16113, 21);
		}

		public static string GetString762()
		{
			return Cache[762] ?? anu(762, 16134, 10);
		}

		public static string GetString763()
		{
			return Cache[763] ?? anu(763, 16144, 27);
		}

		public static string GetString764()
		{
			return Cache[764] ?? anu(764, 16171, 11);
		}

		public static string GetString765()
		{
			return Cache[765] ?? anu(765, 16182, 28);
		}

		public static string GetString766()
		{
			return Cache[766] ?? anu(766, 16210, 16);
		}

		public static string GetString767()
		{
			return Cache[767] ?? anu(767, 16226, 16);
		}

		public static string GetString768()
		{
			return Cache[768] ?? anu(768, 16242, 27);
		}

		public static string GetString769()
		{
			return Cache[769] ?? anu(769, 16269, 9);
		}

		public static string GetString770()
		{
			return Cache[770] ?? anu(770, 16278, 25);
		}

		public static string GetString771()
		{
			return Cache[771] ?? anu(771, 16303, 19);
		}

		public static string GetString772()
		{
			return Cache[772] ?? anu(772, 16322, 18);
		}

		public static string GetString773()
		{
			return Cache[773] ?? anu(773, 16340, 27);
		}

		public static string GetString774()
		{
			return Cache[774] ?? anu(774, 16367, 21);
		}

		public static string GetString775()
		{
			return Cache[775] ?? anu(775, 16388, 20);
		}

		public static string GetString776()
		{
			// The first argument always equals the Cache index read on the same line. An edit that
			// changes one without the other would pair slot 776 with a different entry number.
			return Cache[776] ?? anu(776, 16408, 30);
		}

		public static string GetString777()
		{
			return Cache[777] ?? anu(777, 16438, 24);
		}

		public static string GetString778()
		{
			return Cache[778] ?? anu(778, 16462, 32);
		}

		public static string GetString779()
		{
			return Cache[779] ?? anu(779, 16494, 26);
		}

		public static string GetString780()
		{
			return Cache[780] ?? anu(780, 16520, 14);
		}

		public static string GetString781()
		{
			return Cache[781] ?? anu(781, 16534, 20);
		}

		public static string GetString782()
		{
			return Cache[782] ?? anu(782, 16554, 14);
		}

		public static string GetString783()
		{
			return Cache[783] ?? anu(783, 16568, 15);
		}

		public static string GetString784()
		{
			// This is the longest span in the block, at 50. Since 16583 + 50 = 16633, the start
			// passed for entry 785, changing any length requires shifting every later start by the
			// same amount. Otherwise neighbouring entries would overlap or leave gaps between
			// them.
			return Cache[784] ?? anu(784, 16583, 50);
		}

		public static string GetString785()
		{
			return Cache[785] ?? anu(785, 16633, 13);
		}

		public static string GetString786()
		{
			return Cache[786] ?? anu(786, 16646, 22);
		}

		public static string GetString787()
		{
			return Cache[787] ?? anu(787, 16668, 22);
		}

		public static string GetString788()
		{
			return Cache[788] ?? anu(788, 16690, 20);
		}

		public static string GetString789()
		{
			return Cache[789] ?? anu(789, 16710, 13);
		}

		public static string GetString790()
		{
			return Cache[790] ?? anu(790, 16723, 10);
		}

		public static string GetString791()
		{
			return Cache[791] ?? anu(791, 16733, 8);
		}

		public static string GetString792()
		{
			return Cache[792] ?? anu(792, 16741, 11);
		}

		public static string GetString793()
		{
			return Cache[793] ?? anu(793, 16752, 9);
		}

		public static string GetString794()
		{
			return Cache[794] ?? anu(794, 16761, 7);
		}

		public static string GetString795()
		{
			return Cache[795] ?? anu(795, 16768, 5);
		}

		public static string GetString796()
		{
			return Cache[796] ?? anu(796, 16773, 12);
		}

		public static string GetString797()
		{
			return Cache[797] ?? anu(797, 16785, 12);
		}

		public static string GetString798()
		{
			return Cache[798] ?? anu(798, 16797, 7);
		}

		public static string GetString799()
		{
			return Cache[799] ?? anu(799, 16804, 14);
		}

		public static string GetString800()
		{
			// Entry 799 starts at 16804 with length 14, ending at 16818, where entry 800 begins.
			// Entry 800's length of 12 then carries the run on to 16830 for entry 801.
			return Cache[800] ?? anu(800, 16818, 12);
		}

		public static string GetString801()
		{
			return Cache[801] ?? anu(801, 16830, 14);
		}

		public static string GetString802()
		{
			return Cache[802] ?? anu(802, 16844, 17);
		}

		public static string GetString803()
		{
			return Cache[803] ?? anu(803, 16861, 18);
		}

		public static string GetString804()
		{
			return Cache[804] ?? anu(804, 16879, 17);
		}

		public static string GetString805()
		{
			return Cache[805] ?? anu(805, 16896, 10);
		}

		public static string GetString806()
		{
			return Cache[806] ?? anu(806, 16906, 18);
		}

		public static string GetString807()
		{
			return Cache[807] ?? anu(807, 16924, 18);
		}

		public static string GetString808()
		{
			return Cache[808] ?? anu(808, 16942, 25);
		}

		public static string GetString809()
		{
			return Cache[809] ?? anu(809, 16967, 18);
		}

		public static string GetString810()
		{
			return Cache[810] ?? anu(810, 16985, 14);
		}

		public static string GetString811()
		{
			return Cache[811] ?? anu(811, 16999, 10);
		}

		public static string GetString812()
		{
			// Short entries follow the same rule as long ones. Entry 811 runs from 16999 for 10,
			// so this entry begins at 17009, and its length of 7 leads to 17016 for entry 813.
			return Cache[812] ?? anu(812, 17009, 7);
		}

		public static string GetString813()
		{
			return Cache[813] ?? anu(813, 17016, 6);
		}

		public static string GetString814()
		{
			return Cache[814] ?? anu(814, 17022, 10);
		}

		public static string GetString815()
		{
			return Cache[815] ?? anu(815, 17032, 9);
		}

		public static string GetString816()
		{
			return Cache[816] ?? anu(816, 17041, 5);
		}

		public static string GetString817()
		{
			return Cache[817] ?? anu(817, 17046, 13);
		}

		public static string GetString818()
		{
			return Cache[818] ?? anu(818, 17059, 23);
		}

		public static string GetString819()
		{
			// This is the final entry of this block. It starts at 17082 with length 21, so its
			// span ends at 17103, and an entry added after it would take 17103 as its start to
			// keep the run unbroken.
			return Cache[819] ?? anu(819, 17082, 21);
		}
	}
}
