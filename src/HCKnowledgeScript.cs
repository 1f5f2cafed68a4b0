/*
 * Keeps the player's read state for three knowledge entries as bits of the uint
 * OutGamePlayerPrefs.knowledgeFlags and sends it to the web view as a bool array along with a
 * reward-received flag. OnRead sets one bit after checking its index is in range, and OnGetStatus
 * only reports the flags. OnComplete sends TutorialRookieEnd to the server unless the reward
 * already counts as received. Each parse failure returns early, using the error codes given to the
 * parse helper.
 */
using System;
using System.Collections.Generic;
using JalvoDex.Protocol;

public class HCKnowledgeScript : htmlControllerBase {
	private const string eventIDGetStatus = "OnGetKnowledgeStatus";
	private const string eventIDRead = "OnReadKnowledge";
	private const string eventIDComplete = "OnCompleteKnowledge";

	public HCKnowledgeScript() {
	}

	private enum Category {
        Garage = 0,
    }

	/// <summary>
	/// Entries use bits FlagsStart through FlagsStart + MaxFlagsNum - 1, that is bits 0 to 2.
	/// </summary>
	private const int FlagsStart = 0;
	private const int MaxFlagsNum = 3;

	/////////////////////////////////////////////////
	// event handler
	/////////////////////////////////////////////////
	private void OnGetStatus(IDictionary<string, object> args) {
		OnUIEventHandlerBase(args, true);
		Category category;
		try {
			var keyErrors = new ParseEnumErrorCodes() {
				KeyNotFound = WebViewErrorCode.KnowledgeGetStatusCategoryNotFound,
				InvalidCast = WebViewErrorCode.KnowledgeGetStatusCategoryInvalidCast,
				Argument = WebViewErrorCode.KnowledgeGetStatusCategoryArgument,
			};
			category = ParseEnum<Category>(args, "category", keyErrors);
		}
		catch ( Exception ) {
			// if catch exception on ParseXXX()
			return;
		}
		bool recieved = isRewardRecieved(category);
		NextKnowledgePage(OutGamePlayerPrefs.knowledgeFlags, FlagsStart, MaxFlagsNum, recieved);
	}

	private void OnRead(IDictionary<string, object> args) {
		OnUIEventHandlerBase(args, true);
		Category category;
		int index;
		try {
			var keyErrors = new ParseEnumErrorCodes() {
				KeyNotFound = WebViewErrorCode.KnowledgeReadCategoryNotFound,
				InvalidCast = WebViewErrorCode.KnowledgeReadCategoryInvalidCast,
				Argument = WebViewErrorCode.KnowledgeReadCategoryArgument,
			};
			category = ParseEnum<Category>(args, "category", keyErrors);
			var intErrors = new ParseIntErrorCodes() {
				KeyNotFound = WebViewErrorCode.KnowledgeReadIndexNotFound,
				InvalidCast = WebViewErrorCode.KnowledgeReadIndexInvalidCast,
				Overflow = WebViewErrorCode.KnowledgeReadIndexOverflow,
			};
			index = ParseInt(args, "index", intErrors);
		}
		catch ( Exception ) {
			// if catch exception on ParseXXX()
			return;
		}
		// Indexes outside 0..2 end the web view with a fatal error before any flag is stored.
		if(index < 0 || MaxFlagsNum <= index) {
			webController.WebViewFatalError(WebViewErrorCode.KnowledgeReadIndexOverflow);
			return;
		}
		var flags = OutGamePlayerPrefs.knowledgeFlags;
		// Sets bit index and keeps the other bits. For example, flags 1 with index 2 becomes 1 | 4
		// = 5, which is read back as [true, false, true].
		flags |= 1u << index;
		OutGamePlayerPrefs.knowledgeFlags = flags;
		bool recieved = isRewardRecieved(category);
		NextKnowledgePage(flags, FlagsStart, MaxFlagsNum, recieved);
	}

	private void OnComplete(IDictionary<string, object> args) {
		OnUIEventHandlerBase(args, true);
		Category category;
		try {
			var keyErrors = new ParseEnumErrorCodes() {
				KeyNotFound = WebViewErrorCode.KnowledgeCompleteCategoryNotFound,
				InvalidCast = WebViewErrorCode.KnowledgeCompleteCategoryInvalidCast,
				Argument = WebViewErrorCode.KnowledgeCompleteCategoryArgument,
			};
			category = ParseEnum<Category>(args, "category", keyErrors);
		}
		catch ( Exception ) {
			// if catch exception on ParseXXX()
			return;
		}

		if(isRewardRecieved(category)) {
			webController.ErrorPage(null);
		}
		else {
			requestTutorialRookieEnd();
		}
	}

	/////////////////////////////////////////////////
	// create json
	/////////////////////////////////////////////////
	private bool isRewardRecieved(Category category) {
		// The received flag comes only from the player's tutorialPhase being above 1000.
		if(GARRIREXRacing.instance.playerData.tutorialPhase > 1000) {
			return true;
		}
		return false;
	}

	private void NextKnowledgePage(uint flags, int start, int num, bool recieved) {
		bool[] read_flags = ConvertFlagsArray(flags, start, num);
		string json = ViewJson.Converter.ToTutorialRookie(read_flags, recieved);
		webController.NextPage(json);
	}

	/// <summary>
	/// Returns num entries, where ret[i] is true when bit i of flags is set. For flags 5 with start
	/// 0 and num 3, it gives [true, false, true].
	/// </summary>
	private static bool[] ConvertFlagsArray(uint flags, int start, int num) {
		bool[] ret = new bool[num];
		for(int i = start, end = start + num; i < end; ++i) {
			ret[i] = ((flags & (1 << (i)))==0) ? false : true;
		}
		return ret;
	}

	/////////////////////////////////////////////////
	// Send packet methods
	/////////////////////////////////////////////////
	private void requestTutorialRookieEnd() {
		var request = new TutorialRookieEnd.Request();
		// The player data object is passed as the request reference.
		request.reference = GARRIREXRacing.instance.playerData;
		this.openSendPacket( request, sendTutorialRookieEndPacket );
	}

	private void sendTutorialRookieEndPacket(TutorialRookieEnd.Request request) {
		GARRIREXRacing.service.bsConnection.TutorialRookieEnd( request, callbackTutorialRookieEndPacket );
	}
	
	private void callbackTutorialRookieEndPacket(TutorialRookieEnd.Response response, AsyncRequestError err) {
		// The packet is closed before checking the result. Success moves to the next page with no
		// JSON, and any error goes to the error page.
		closeSendPacket();
		if(err == AsyncRequestError.Success) {
			webController.NextPage(null);
		}
		else {
			webController.ErrorPage(null);
		}
	}
	/////////////////////////////////////////////////
	// Override htmlControllerBase
	/////////////////////////////////////////////////
	public override void AddEventHandler() {
		// Registers the three handlers by event ID; RemoveEventHandler below removes the same
		// three pairs.
		var manager = UIManagerScript.Instance;
		manager.AddEventHandler( eventIDGetStatus, OnGetStatus );
		manager.AddEventHandler( eventIDRead, OnRead );
		manager.AddEventHandler( eventIDComplete, OnComplete );
	}
	public override void RemoveEventHandler() {
		var manager = UIManagerScript.Instance;
		manager.RemoveEventHandler( eventIDGetStatus, OnGetStatus );
		manager.RemoveEventHandler( eventIDRead, OnRead );
		manager.RemoveEventHandler( eventIDComplete, OnComplete );
	}
}
