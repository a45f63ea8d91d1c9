/*
 * Holds the outcome of a REST call: an error or a result string.
 */
using System;

namespace LorleTro.Common {
    public class RestClientCallback {
        public RestClientCallback() {
        }

        public Exception Error { get; set; }
        public string Result { get; set; }
    }
}
