/* Stand-in for the game's native library: the plug-in only loads it, so it holds nothing. */
