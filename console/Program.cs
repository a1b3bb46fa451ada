// The platform head's part: set the stand-in phone up on the console, then load the app.
var phone = new Stubs.Phone(Console.In, Console.Out);
phone.LoadApplication(new BrainCheck.App());
phone.Run();
