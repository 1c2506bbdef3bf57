internal delegate void MatchEventHandler (object o, MatchEventArgs e);
