// Include inserts text on the server and needs no client code.
