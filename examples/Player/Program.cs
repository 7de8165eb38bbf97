// Plays Unity's part: loads the first scene of the build, MainMenu (another with -scene NAME), and runs the frames.
return UnityEngine.PlayerLoop.Run(args);
