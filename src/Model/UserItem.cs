namespace zenlavio.Model
{
    public class UserItem
    {
        public string Id { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Bytes the user may still download without the speed limit.
        /// </summary>
        public double Traffic { get; set; }

        public bool Running { get; set; }

        /// <summary>
        /// The user server's answer to a sign-in, login or logout.
        /// </summary>
        public class ResponseDataStructure
        {
            public string Status { get; set; }
            public string Message { get; set; }
            public string Token { get; set; }
            public UserItem User { get; set; }
        }
    }
}
