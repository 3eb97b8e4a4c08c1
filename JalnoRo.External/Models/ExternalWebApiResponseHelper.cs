/*
 * Builds and marks the response envelopes returned by the external calls, each holding a Success
 * object and an Errors list. The factory methods create a fresh response with Success either set
 * or explicitly null, and the error factories route through AddError, which fills only Code and
 * ShortText. SetSuccessCheck is the step the HTTP wrappers run after deserializing, and ToSuccess
 * resets an existing response in place.
 */
using System.Collections.Generic;
using System.Linq;

namespace JalnoRo.External.Models
{
    /// <summary>
    /// Has no members, so a response's Success is either an instance of this type or null.
    /// </summary>
    public class ExternalSuccessWebApi
    {
    }
    /// <summary>
    /// AddError fills Code and ShortText only; LongText gets a value only where an instance is
    /// built directly, as in the HTTP wrappers' catch blocks.
    /// </summary>
    public class ExternalErrorWebApi
    {
        public string Code { get; set; }
        public string ShortText { get; set; }
        public string LongText { get; set; }
    }
    public static class ExternalWebApiResponseHelper
    {
        #region webApiResponse
        /// <summary>
        /// Sets Success when there are no ShortText errors; it never clears a Success that was
        /// already set.
        /// </summary>
        public static void SetSuccessCheck(this ExternalWebApiResponse webApiResponse)
        {
            if (string.IsNullOrEmpty(webApiResponse.ErrorComplete))
            {
                // A new instance replaces any Success object already present.
                webApiResponse.Success = new ExternalSuccessWebApi();
            }
        }

        /// <summary>
        /// Success is set at construction, and Errors is left as the type's constructor makes it.
        /// </summary>
        public static TReturnType CreateSuccess<TReturnType>() where TReturnType : ExternalWebApiResponse, new()
        {
            return new TReturnType()
            {
                Success = new ExternalSuccessWebApi()
            };
        }
        public static ExternalWebApiResponse CreateSuccess()
        {
            return CreateSuccess<ExternalWebApiResponse>();
        }

        /// <summary>
        /// Marks the response valid and discards any errors collected so far.
        /// </summary>
        public static void ToSuccess<TReturnType>(this TReturnType returnType) where TReturnType : ExternalWebApiResponse, new()
        {
            // Replaces the list rather than clearing it, so a reference to the old list held
            // elsewhere still sees its old errors.
            returnType.Success = new ExternalSuccessWebApi();
            returnType.Errors = new List<ExternalErrorWebApi>();
        }

        public static TReturnType CreateError<TReturnType>(string code, string shortText) where TReturnType : ExternalWebApiResponse, new()
        {
            // Success is assigned null explicitly, so any value the constructor gives it is
            // cleared before the error is added.
            TReturnType returnResponse = new TReturnType()
            {
                Success = null
            };

            // If the type's constructor leaves Errors null, this call throws a
            // NullReferenceException inside AddError.
            returnResponse.Errors.AddError(code, shortText);

            return returnResponse;
        }

        /// <summary>
        /// Copies only Code and ShortText from the error; LongText is dropped.
        /// </summary>
        public static TReturnType CreateError<TReturnType>(ExternalErrorWebApi error) where TReturnType : ExternalWebApiResponse, new()
        {
            TReturnType returnResponse = new TReturnType()
            {
                Success = null
            };

            returnResponse.Errors.AddError(error.Code, error.ShortText);

            return returnResponse;
        }

        /// <summary>
        /// Only the first error is kept; if there are no errors, the null is passed to the overload
        /// that reads error.Code and so throws.
        /// </summary>
        public static TReturnType CreateError<TReturnType>(ExternalWebApiResponse responseInError) where TReturnType : ExternalWebApiResponse, new()
        {
            // For example, a response holding errors A and B yields a new response of the
            // requested type with only A's Code and ShortText.
            return CreateError<TReturnType>(responseInError.Errors.FirstOrDefault());
        }

        /// <summary>
        /// The non-generic overloads fix the result type to the base ExternalWebApiResponse.
        /// </summary>
        public static ExternalWebApiResponse CreateError(string code, string shortText)
        {
            return CreateError<ExternalWebApiResponse>(code, shortText);
        }

        public static ExternalWebApiResponse CreateError(ExternalErrorWebApi error)
        {
            return CreateError<ExternalWebApiResponse>(error);
        }
        public static ExternalWebApiResponse CreateError(ExternalWebApiResponse responseInError)
        {
            return CreateError<ExternalWebApiResponse>(responseInError);
        }

        public static void AddError(this List<ExternalErrorWebApi> errors, string code, string shortText)
        {
            errors.Add(new ExternalErrorWebApi()
            {
                Code = code,
                ShortText = shortText
            });
        }
        /// <summary>
        /// Unlike CreateError, adds no entry, so the result has neither Success nor any error.
        /// </summary>
        public static TReturnType CreateErrorEmpty<TReturnType>() where TReturnType : ExternalWebApiResponse, new()
        {
            return new TReturnType()
            {
                Success = null
            };
        }
        #endregion
    }
}
