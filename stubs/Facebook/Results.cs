// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the results handed to the callbacks. The stand-in's
// answers are built as dictionaries and lists (Dictionary<string, object>, List<object>), as the SDK parses its JSON
// into, and RawResult is their JSON text.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }

		IDictionary<string, object> ResultDictionary { get; }

		string RawResult { get; }

		bool Cancelled { get; }
	}

	/// <summary>
	/// These result interfaces add nothing to IResult here; the SDK's add members such as
	/// ILoginResult.AccessToken and IGraphResult.ResultList.
	/// </summary>
	public interface IGraphResult : IResult
	{
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
	}

	public interface IAppInviteResult : IResult
	{
	}

	internal class Result : IGraphResult, ILoginResult, IShareResult, IAppRequestResult, IAppInviteResult
	{
		/// <summary>A successful answer.</summary>
		internal Result(Dictionary<string, object> response)
		{
			ResultDictionary = response;
			RawResult = JsonConvert.SerializeObject(response);
		}

		/// <summary>An error answer, with the error's message.</summary>
		internal Result(string error)
		{
			Dictionary<string, object> details = new Dictionary<string, object>();
			details["message"] = error;
			Dictionary<string, object> response = new Dictionary<string, object>();
			response["error"] = details;
			Error = error;
			ResultDictionary = response;
			RawResult = JsonConvert.SerializeObject(response);
		}

		/// <summary>The answer when the user closed the dialog.</summary>
		internal static Result Cancel()
		{
			Dictionary<string, object> response = new Dictionary<string, object>();
			response["cancelled"] = true;
			Result result = new Result(response);
			result.Cancelled = true;
			return result;
		}

		public string Error { get; private set; }

		public IDictionary<string, object> ResultDictionary { get; private set; }

		public string RawResult { get; private set; }

		/// <summary>Whether the user closed the dialog.</summary>
		public bool Cancelled { get; private set; }

		public override string ToString()
		{
			return RawResult;
		}
	}
}
