/*
 * Talks to a subscription server over HTTP form posts and keeps the latest results in static
 * fields. UpdateSubscription records a purchase date locally before posting it and erases that
 * record only on success, so ResolveUnsendedSubscriptions can resend anything left behind.
 * CheckSubscription posts a date and trial period and parses the reply into subscriptionState and
 * subscriptionExpirationDate, and getTimeFromServer fetches and parses the server clock. Each
 * request runs as a coroutine on BaseComponentClass.instanceForCoroutine and reports through a
 * delegate, and debug builds post to the sandbox URLs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Globalization;
using WinPlugin;

public class UserSubscription : MonoBehaviour
{
	public enum TimeRequestResult
	{
		TimeRequestSuccessfull,
		TimeRequestFailed
	}
	
	public enum ResolveSubcriptionResult
	{
		ResolvingFailed,
		SuccessResolved,
		NothingToResolve
	}
	
	//Состояние подписки пользователя
	public enum SubscriptionState
	{
		AddedTrial,//Подписка была добавлена при включении тестового режима
		NotExpiredTrial,//Подписка содержит тестовую часть и не просрочена 
		NotExpired,//Подписка активна
		ExpiredTrial,//Тестовая часть подписки просрочена
		Expired,//Подписка просрочена
		GetStatusFailed//Статус не получен
	}
	
	public enum UpdateSubscriptionResult
	{
		UpdatingFailed,
		UpdatedSucessfull
	}
	
	public delegate void RequestServerTimeDelegate(TimeRequestResult requestResult);
	public delegate void ResolveSubscriptionDelegate(ResolveSubcriptionResult resolveResult);
	public delegate void UpdateSubscriptionDelegate(UpdateSubscriptionResult updatingResult);
	public delegate void CheckSubscriptionDelegate(SubscriptionState updateResult);	
	
	//Время полученное с сервера
	public static DateTime currentServerTime;
	//Дата истечения подписки
	public static DateTime subscriptionExpirationDate = new DateTime(DateTime.Now.Ticks);
	//ID продукта действующей подписки
	public static string subscriptionProductId = string.Empty;
	//Состояние подписки
	public static SubscriptionState subscriptionState = SubscriptionState.Expired;
	
	/// <summary>
	/// Holds the callback of the latest getTimeFromServer call; an earlier request that finishes
	/// later also reports to this one.
	/// </summary>
	public static RequestServerTimeDelegate getTimeRequest;

	
	//Отсылает запрос на серв на обновление подписки периодом expirationPeriod, начиная с даты subscriptionDate
	public static void UpdateSubscription(string userId,DateTime subscriptionDate,int expirationPeriod,UpdateSubscriptionDelegate resultDelegate)
	{
		BaseComponentClass.instanceForCoroutine.StartCoroutine( UpdateSubscriptionOnServer(userId, subscriptionDate , expirationPeriod ,resultDelegate ));
	}
	
	public static IEnumerator UpdateSubscriptionOnServer(string userId,DateTime subscriptionDate,int expirationPeriod, UpdateSubscriptionDelegate resultReceiver=null)
	{
		// Saved before the post so that a failed or interrupted request leaves the date under
		// userId for ResolveUnsendedSubscriptions. The invariant culture keeps the stored and sent
		// text the same across device locales.
		BaseFunctions.SetStringToPreferences(userId, subscriptionDate.ToString("MM/dd/yyyy HH:mm:ss",CultureInfo.InvariantCulture));
		WWWForm form = new WWWForm();
		form.AddField("userId",userId);
		form.AddField("subscriptionDate",subscriptionDate.ToString("MM/dd/yyyy HH:mm:ss",CultureInfo.InvariantCulture));
		form.AddField("expirationPeriod",expirationPeriod.ToString());
		string requestUrl=string.Empty;
		if(PluginParameters.pluginParameters.isDebugBuild)
			requestUrl = DortadorServerComponent.componentParameters.URL_SEND_SUBSCRIPTION_SANDBOX;
		else
			requestUrl = DortadorServerComponent.componentParameters.URL_SEND_SUBSCRIPTION;
		WWW request= new WWW(requestUrl, form);
		yield return request;
		if(request.error != null)
		{
			Debug.Log("Update Subscription error:"+request.error.ToString());
			if(resultReceiver!=null)
				resultReceiver(UpdateSubscriptionResult.UpdatingFailed);
		}
		else
		{
			if(resultReceiver!=null)
				resultReceiver(UpdateSubscriptionResult.UpdatedSucessfull);
			// Blanking the stored date marks it as delivered; ResolveUnsendedSubscriptions treats
			// an empty string as nothing pending.
			BaseFunctions.SetStringToPreferences(userId, string.Empty);
		}
	}
	//Запрашивает статус подписки
	public static void CheckSubscription(string userId,DateTime currentDate,int trialPeriod,CheckSubscriptionDelegate resultDelegate)
	{
		BaseComponentClass.instanceForCoroutine.StartCoroutine(CheckSubscriptionOnServer(userId, currentDate , trialPeriod ,resultDelegate ));
	}
	
	public static IEnumerator CheckSubscriptionOnServer( string userId,DateTime currentDate, int trialPeriod ,CheckSubscriptionDelegate resultReceiver)
	{
		WWWForm form = new WWWForm();
		form.AddField("userId",userId);
		form.AddField("expirationDate",currentDate.ToString("MM/dd/yyyy HH:mm:ss",CultureInfo.InvariantCulture));
		form.AddField("trialPeriod",trialPeriod.ToString());
		string requestUrl=string.Empty;
		if(PluginParameters.pluginParameters.isDebugBuild)
			requestUrl = DortadorServerComponent.componentParameters.URL_GET_SUBSCRIPTION_SANDBOX;
		else
			requestUrl = DortadorServerComponent.componentParameters.URL_GET_SUBSCRIPTION;
		WWW request= new WWW(requestUrl, form);

		yield return request;
		if(request.error != null)
		{
			Debug.Log("Check Subscription error:"+request.error.ToString()+" "+request.text+" url:"+request.url);
			if(resultReceiver!=null)
				resultReceiver(SubscriptionState.GetStatusFailed);
		}
		else
		{
			// The reply is read as "State@date", with the date in yyyy/MM/dd HH:mm:ss order, which
			// differs from the MM/dd/yyyy text that is sent.
			string[] answer = request.text.Split(new char[]{'@'});

			if(answer.Length>1)
			{
				subscriptionExpirationDate = DateTime.ParseExact(answer[1],"yyyy/MM/dd HH:mm:ss",CultureInfo.InvariantCulture);

				switch(answer[0])
				{
					case "AddedTrial":
						subscriptionState =SubscriptionState.AddedTrial;
						resultReceiver(SubscriptionState.AddedTrial);
						break;
					case "NotExpiredTrial":
						subscriptionState =SubscriptionState.NotExpiredTrial;
						resultReceiver(SubscriptionState.NotExpiredTrial);
						break;
					case "NotExpired":
						subscriptionState = SubscriptionState.NotExpired;
						resultReceiver(SubscriptionState.NotExpired);
						break;
					case "Expired":
						subscriptionState =SubscriptionState.Expired;
						resultReceiver(SubscriptionState.Expired);
						break;
					case "ExpiredTrial":
						subscriptionState =SubscriptionState.ExpiredTrial;
						resultReceiver(SubscriptionState.ExpiredTrial);
						break;
					// An unknown state word still stores Expired locally but reports
					// GetStatusFailed to the caller. The same happens below when no '@' splits the
					// reply.
					default:
						subscriptionState =SubscriptionState.Expired;
						resultReceiver(SubscriptionState.GetStatusFailed);
						break;
				}
			}
			else
			{
				subscriptionState =SubscriptionState.Expired;
				resultReceiver(SubscriptionState.GetStatusFailed);
			}
		}
	}
	
	//Пытается переслать подписки которые не были подтверждены вовремя
	public static void ResolveUnsendedSubscriptions(string userId,int expirationPeriod,ResolveSubscriptionDelegate resultReceiver)
	{
		Debug.Log("Resolving Unsended subscription");
		// The default source is the date left under userId by UpdateSubscriptionOnServer.
		string subscriptionString = BaseFunctions.GetStringFromPreferences(userId,string.Empty);
		string status = string.Empty;

		// A record under "productId:socialId" holds "date;status". When present, its part before
		// ';' replaces the date read above and the part after it becomes the status.
		if(BaseFunctions.isPreferencesContainsKey(UserSubscription.subscriptionProductId+":"+ExtendedUser.mainUser.socialId))
		{
			Debug.Log("Unsended WinSubscription detected");
			string str = BaseFunctions.GetStringFromPreferences(UserSubscription.subscriptionProductId+":"+ExtendedUser.mainUser.socialId,string.Empty);
			string[] strs = str.Split((";").ToCharArray());
			subscriptionString = strs[0];
			status = strs[1];
		}

		// Resending happens when a date is pending or the status is "started". The date is parsed
		// back with the same MM/dd/yyyy pattern it was stored with.
		if((subscriptionString!=string.Empty && subscriptionString!=null) || (status != string.Empty && status=="started"))
		{
			BaseComponentClass.instanceForCoroutine.StartCoroutine( UpdateSubscriptionOnServer(userId,DateTime.ParseExact(subscriptionString,"MM/dd/yyyy HH:mm:ss",CultureInfo.InvariantCulture) , expirationPeriod,(UpdateSubscriptionResult updatingResult)=>
			                                                                                  {
				if(updatingResult==UpdateSubscriptionResult.UpdatingFailed)
					resultReceiver(ResolveSubcriptionResult.ResolvingFailed);
				else if(updatingResult == UpdateSubscriptionResult.UpdatedSucessfull)
				{
					// Only a record from the product key is removed here; the userId entry is
					// already blanked by UpdateSubscriptionOnServer on success.
					if(status!=string.Empty)
						BaseFunctions.RemoveStringFromPreferences(UserSubscription.subscriptionProductId+":"+ExtendedUser.mainUser.socialId);
					resultReceiver(ResolveSubcriptionResult.SuccessResolved);
				}
			}
			                                                                                  ));		
		}
		else
		{
			resultReceiver(ResolveSubcriptionResult.NothingToResolve);
		} 
	}
	
	public static void getTimeFromServer(RequestServerTimeDelegate timeRequestFunction)
	{
		getTimeRequest = timeRequestFunction;
		BaseComponentClass.instanceForCoroutine.StartCoroutine(getTimeFronServerEnumerator());
	}
	
	
	private static IEnumerator getTimeFronServerEnumerator()
	{
		string requestUrl = string.Empty;
		requestUrl= DortadorServerComponent.componentParameters.URL_GET_TIME;
		WWW request = new WWW(requestUrl);
		yield return request;
		// The strict parse comes first; on success the out argument fills currentServerTime
		// directly.
		if(request.error != null || request.text == null)
		{
			Debug.Log("Parsing Server Time Error:"+request.error);
			getTimeRequest(TimeRequestResult.TimeRequestFailed);
		}
		else if(DateTime.TryParseExact(request.text,"MM/dd/yyyy HH:mm:ss",CultureInfo.InvariantCulture,DateTimeStyles.None,out currentServerTime))
		{
			getTimeRequest(TimeRequestResult.TimeRequestSuccessfull);
		}
		else
		{
			try
			{
				Debug.Log("Time From Server:"+request.text+", parsed:"+currentServerTime);
				// Fallback for text the exact pattern rejects: it splits "date time" on the space,
				// then the date on '/' as month, day, year and the time on ':'. Any missing part
				// or non-number throws and is reported as a failure.
				string[] response = request.text.Split(" "[0]);
				string[] time = response[1].Split(":"[0]);
				string[] date = response[0].Split("/"[0]);
				currentServerTime =new DateTime(Convert.ToInt32(date[2]),Convert.ToInt32(date[0]),Convert.ToInt32(date[1]),Convert.ToInt32(time[0]),Convert.ToInt32(time[1]),Convert.ToInt32(time[2]));
				getTimeRequest(TimeRequestResult.TimeRequestSuccessfull);
			}
			catch(Exception exc)
			{
				Debug.Log("Parsing Server Time Error:"+exc.Message);
				getTimeRequest(TimeRequestResult.TimeRequestFailed);
			}
		}
	}
}
