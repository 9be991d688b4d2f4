/*
 * Holds one processed entity's name, its outcome message, a Result state and an optional caller
 * object; ResultForm turns each of these into one coloured grid row.
 */
namespace Ixsato.EVVETIA.Common4VLT.Forms
{
	public class ResultItem
	{
		private string _EntityName;
		private string _ResultMessage;
		private Enums.Result _ResultState;
		private object _tag;

		public string EntitityName
		{
			get => _EntityName;
			set => _EntityName = value;
		}

		public string ResultMessage
		{
			get => _ResultMessage;
			set => _ResultMessage = value;
		}

		public Enums.Result ResultState
		{
			get => _ResultState;
			set => _ResultState = value;
		}

		public object Tag
		{
			get => _tag;
			set => _tag = value;
		}

		/// <summary>
		/// Starts with an empty name and message and an OK state, so an unset item shows as a blank
		/// row in the OK colour.
		/// </summary>
		public ResultItem()
		{
			EntitityName = string.Empty;
			ResultMessage = string.Empty;
			ResultState = Enums.Result.OK;
			Tag = null;
		}

		public ResultItem(
			string entityName,
			string resultMessage,
			Enums.Result resultState = Enums.Result.OK,
			object tag = null)
		{
			EntitityName = entityName;
			ResultMessage = resultMessage;
			ResultState = resultState;
			Tag = tag;
		}
	}
}
