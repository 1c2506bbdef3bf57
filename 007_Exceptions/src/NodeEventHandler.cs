internal delegate void NodeEventHandler (object o, ResultEventArgs e);
