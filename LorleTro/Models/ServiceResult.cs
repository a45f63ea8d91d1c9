/*
 * Parses the JSON envelope that service calls return: a Success flag, a Messages array of error
 * entries and a Data payload. ParseJson fills the instance and also copies the last message into
 * the static Global error fields, which every result shares; code 401 sets
 * Global.NeedToAuthenticate. Subclasses call the base ParseJson first and then turn Data into
 * typed objects. The static helpers wrap RestClient calls or response text, and use code "900" for
 * transport failures and thrown exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleTro.Common;

namespace LorleTro.Models
{
    /// <summary>
    /// One error entry from a response; Code and Message stay null when the entry lacks those keys.
    /// </summary>
    public class ResponseMessage
    {
        public string Code { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            return string.Format("Error Occurred: [{0} - {1}]", Code, Message);
        }
    }
    

    public class ServiceResult
    {
		public ServiceResult()
		{
			Messages = new List<ResponseMessage>();
		}

        public ServiceResult(string json)
        {
            Messages = new List<ResponseMessage>();
            // Messages must exist before ParseJson runs, because ParseJson clears it first.
            ParseJson(json);
        }

        public JObject JsonData { get; set; }

        public IList<ResponseMessage> Messages { get; private set; }

        /// <summary>
        /// Changes only when the body has a Success key or parsing fails, so otherwise its earlier
        /// value carries over.
        /// </summary>
        public bool Success { get; set; }

        public virtual ServiceResult ParseJson(string json)
        {
            Messages.Clear();   
  
            // The literal "null" leaves JsonData as it was; null, empty or bad JSON is caught,
            // clears it and counts as a failure.
            if (!string.Equals(json, "null"))
            {
                try
                {
                    JsonData = JObject.Parse(json);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("ParseJson Exception: " + ex.Message);
                    JsonData = null;
                    Success = false;
                }
            }

            // With no parsed JSON, Global keeps its previous values.
            if (JsonData == null)
            {
                return this;
            }
                
            // The shared error state is reset only once a JSON object is in hand.
            Global.ErrorCode = "0";
            Global.ErrorMessage = string.Empty;
            if (JsonData["Success"] != null)
            {
                Success = JsonData.Value<bool>("Success");
            }

            if ((JsonData.Value<JArray>("Messages") != null) && (JsonData.Value<JArray>("Messages")).Count > 0)
            {
                // Every entry is kept, but Global ends up with the last one: for codes 500 then
                // 401 it holds 401, and the re-login flag is set.
                foreach (var message in JsonData.Value<JArray>("Messages"))
                {
                    var responseMessage = new ResponseMessage();
                    Messages.Add(responseMessage);

                    if (message.Type == JTokenType.Object)
                    {
                        if (message["ErrorCode"] != null)
                            responseMessage.Code = message.Value<string>("ErrorCode");
                        if (message["ErrorMessage"] != null)
                            responseMessage.Message = message.Value<string>("ErrorMessage");
    
                    }
                    else
                    {
                        // A non-object entry, such as a bare string, becomes code -1 with a
                        // generic message.
                        responseMessage.Code = (-1).ToString();
                        responseMessage.Message = "An error occurred";
                    }

                    Global.ErrorCode = responseMessage.Code;
                    Global.ErrorMessage = responseMessage.Message;
                }
            }

            // ParseJson only sets this flag; it never clears it.
            if (Global.ErrorCode == "401")
            {
                Global.NeedToAuthenticate = true;
            }

            return this;
        }

        public T Deserialize<T>()
        {
            // Returns default(T) unless Success is true and Data is a JSON object; that object is
            // written back to text and deserialized into T.
            if (Success)
            {
                var obj = JsonData.Value<JObject>("Data");
                if (obj != null)
                {
                    return JsonConvert.DeserializeObject<T>(obj.ToString());
                }
            }

            return default(T);
        }

  
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("[ServiceResult: Success={0}", this.Success);
            sb.AppendLine();
            sb.AppendLine("Messages:");
            foreach (var m in Messages)
            {
                sb.AppendLine(m.ToString());
            }

            sb.AppendLine("]");

            return sb.ToString();
        }

        /// <summary>
        /// A transport error skips parsing: Success is set to false, the error text is added as a
        /// message, and Global gets code 900. If ParseJson throws, the exception text goes to
        /// Global with code 900, and the partly filled instance is returned.
        /// </summary>
        public static T ParseResult<T>(RestClientCallback response) where T : ServiceResult, new()
        {
            var result = new T();
            if (response.Error == null)
			{
				try
				{
					Global.ErrorCode = "0";
					Global.ErrorMessage = string.Empty;
				    result = result.ParseJson(response.Result) as T;
				} catch (Exception ex)
				{
					Global.ErrorMessage = ex.Message;
					Global.ErrorCode = "900";
				}
			}
            else
            {
                result.Success = false;
                result.Messages.Add(new ResponseMessage() { Message = response.Error.Message });
                Global.ErrorMessage = response.Error.Message;
                Global.ErrorCode = "900";
            }

            return result;
        }

		/// <summary>
		/// Unlike the callback overload, Success is preset to true, so a body without a Success key
		/// counts as a success; an exception returns null, not a result.
		/// </summary>
		public static T ParseResult<T>(string json) where T : ServiceResult, new()
		{
			T result = new T();
			
			try 
			{
				Global.ErrorCode = "0";
				Global.ErrorMessage = string.Empty;
				result.Success = true;

				result = result.ParseJson(json) as T;
				return result;
			} 
			catch (Exception ex) 
			{
				Global.ErrorMessage = ex.Message;
				Global.ErrorCode = "900";
			}

			return null;
		}
			
		/// <summary>
		/// Same flow as the generic callback overload, but it returns a plain ServiceResult.
		/// </summary>
		public static ServiceResult ParseResult(RestClientCallback response)
		{
		    var result = new ServiceResult();
		    if (response.Error == null)
		    {
		        try
		        {
					Global.ErrorCode = "0";
					Global.ErrorMessage = string.Empty;
		            result.ParseJson(response.Result);
		        } catch (Exception ex)
				{
					Global.ErrorMessage = ex.Message;
					Global.ErrorCode = "900";
				}
		    }
		    else
		    {
		        result.Success = false;
		        result.Messages.Add(new ResponseMessage() { Message = response.Error.Message });
		        Global.ErrorMessage = response.Error.Message;
		        Global.ErrorCode = "900";
		    }

		    return result;
		}

        /// <summary>
        /// Each Data element is deserialized to T from its own JSON text. The optional callback
        /// then gets the new item and the raw element, which is null for a non-object element. A
        /// missing Data array gives an empty list, and Success is not checked.
        /// </summary>
        public static List<T> GetList<T>(ServiceResult result, Action<T, JObject> callback)
        {
            var newList = new List<T>();
            if (result.JsonData.Value<JArray>("Data") != null)
            {
                var objs = result.JsonData.Value<JArray>("Data");

                foreach (var obj in objs)
                {
                    var newItem = JsonConvert.DeserializeObject<T>(obj.ToString());
                    if (callback != null)
                    {
                        callback(newItem, obj as JObject);
                    }
                    newList.Add(newItem);
                }
            }

            return newList;
        }

        public static List<T> GetList<T>(ServiceResult result)
        {
            return GetList<T>(result, null);
        }

        /// <summary>
        /// Same as the ServiceResult overload, but reads the array under any key of any JObject.
        /// </summary>
        public static List<T> GetList<T>(JObject result, string key, Action<T, JObject> callback)
        {
            var newList = new List<T>();
            if (result.Value<JArray>(key) != null)
            {
                var objs = result.Value<JArray>(key);

                foreach (var obj in objs)
                {
                    var newItem = JsonConvert.DeserializeObject<T>(obj.ToString());
                    if (callback != null)
                    {
                        callback(newItem, obj as JObject);
                    }
                    newList.Add(newItem);
                }
            }

            return newList;
        }

		/// <summary>
		/// A default obj, such as null, is sent with no body; post selects POST, otherwise PUT. The
		/// reply goes through the base ServiceResult constructor, so Success, Messages, JsonData
		/// and Global are filled, but no typed Data.
		/// </summary>
		public static async Task<ServiceResult> Save<T>(T obj, string url, bool post = true)
        {    
			
            var data = Equals(obj, default(T)) ? null : JsonConvert.SerializeObject(obj);
            
            string result;
            string method = post ? "POST" : "PUT"; 

			result = await RestClient.Request2(method, "application/json", null, data, url);
			               
            var sr = new ServiceResult(result);
            return sr;

        }

		/// <summary>
		/// Returns null when the response is not a success; otherwise it returns the Data array as
		/// a list, which is empty when Data is absent.
		/// </summary>
		public static async Task<List<T>> LoadSimpleList<T>(string url)
		{
			var result = await RestClient.Request2(url);

			var sr = new ServiceResult(result);
			if (sr.Success)
			{
				return GetList<T>(sr, null);
			}
			else
			{
				return null;
			}
		}

    }


    public class ServiceResult<T> : ServiceResult
    {
        public ServiceResult() : base()
        {
            
        }

        /// <summary>
        /// Typed payload, left at default(T) until a subclass ParseJson sets it.
        /// </summary>
        public T Data { get; set; }
    }

}
