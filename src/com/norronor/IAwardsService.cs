/*
 * Award operations that show, give and check an award by numeric id.
 */
namespace com.norronor
{
	public interface IAwardsService
	{
		void ShowAward(uint awardId);

		void GiveAward(uint awardId);

		void HasAward(uint awardId);
	}
}
