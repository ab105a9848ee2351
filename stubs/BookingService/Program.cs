// The booking service stand-in's start: dotnet run --project stubs/BookingService -- --urls http://127.0.0.1:5080
using NorraRia.BookingService;

BookingServiceHost.Build(args, Path.Combine(AppContext.BaseDirectory, "data.json")).Run();
