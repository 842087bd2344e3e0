// Stand-in for the host program's API (channel pages): the query arguments of a channel request.
using HttpServer;
using HttpServer.Exceptions;
using System;
using System.Collections.Generic;

namespace HttpPages.Channels
{
    public class GenericChannelArguments
    {
        private const long MaxUnixMilliseconds = 253402300799999;

        /// <summary>Replay from this time (local DateTime ticks), or -1.</summary>
        public long Since = -1;

        /// <summary>Replay this many items, or -1.</summary>
        public int Num = -1;

        public bool NumericTags;

        public List<int> Extensions;

        /// <summary>
        /// Reads since (Unix milliseconds), num and filelineformat=numeric; since with num, or a
        /// bad number, throws BadRequestException.
        /// </summary>
        public virtual void Parse(IBosMonHttpListenerContext context)
        {
            var query = context.Request.QueryString;
            string since = query["since"], num = query["num"];
            if (since != null && num != null)
                throw new BadRequestException("Only one of since and num can be given.");
            if (since != null)
            {
                if (!long.TryParse(since, out long milliseconds) || milliseconds < 0 || milliseconds > MaxUnixMilliseconds)
                    throw new BadRequestException("since must be a time in milliseconds since 1970.");
                Since = DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime.Ticks;
            }
            if (num != null && !int.TryParse(num, out Num))
                throw new BadRequestException("num must be a number.");
            NumericTags = query["filelineformat"] == "numeric";
        }
    }
}
