/*
 * Result envelope with status code, success flag and message. The generic form adds a typed Data
 * payload.
 */
namespace BelteLor.Data
{
    public class Response
    {
        public Response() { }

        public int StatusCode { get; set; }

        public bool Success { get; set; }

        public string Message { get; set; }
    }

    public class Response<T> : Response
    {
        public Response() { }

        public T Data { get; set; }
    }
}
