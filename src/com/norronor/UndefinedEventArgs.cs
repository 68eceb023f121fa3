/*
 * Event arguments pairing a notice identifier with a JSON string, both stored unchanged at
 * construction and exposed read-only.
 */
using System;

namespace com.norronor
{
	public class UndefinedEventArgs : EventArgs
	{
		private string _noticeID;
		private string _json;

		public UndefinedEventArgs(string noticeID, string json)
		{
			_noticeID = noticeID;
			_json = json;
		}

		public string NoticeID
		{
			get
			{
				return _noticeID;
			}
		}

		public string Json
		{
			get
			{
				return _json;
			}
		}
	}
}
