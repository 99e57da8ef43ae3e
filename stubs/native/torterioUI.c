/*
 * Stand-in for the security-key (dongle) library that the program loads as its "TorterioUI" module.
 * The library is present and answers that no key is plugged in: the key's data call returns no data,
 * so no option is ever granted. It never grants an option, whatever the setting.
 */
#include <stddef.h>

enum KeyFunc { Init = 1, Exit = 2, Data = 3, Network = 4, UpdateKey = 5, ShutDown = 6, WriteData = 7, ReadData = 8 };

static int s_session;

/* Opens a session on the key library; the handle says nothing about a key. */
static void *key_init(int program) { (void)program; return &s_session; }
static void key_exit(void *key) { (void)key; }
/* No key is plugged in: there is no program data. */
static void *key_data(void *key, void *password) { (void)key; (void)password; return NULL; }
static void key_network(int enabled, void *server) { (void)enabled; (void)server; }
/* There is no key to update. */
static int key_update(void *key, void *file) { (void)key; (void)file; return -1; }
static void key_shutdown(void) { }

static void *key_function(int code)
{
	switch (code)
	{
	case Init: return (void *)key_init;
	case Exit: return (void *)key_exit;
	case Data: return (void *)key_data;
	case Network: return (void *)key_network;
	case UpdateKey: return (void *)key_update;
	case ShutDown: return (void *)key_shutdown;
	default: return NULL; /* no user data on a missing key */
	}
}

void *torterioSplashInit(void *window, void *bitmapName, void *componentId)
{
	(void)window; (void)bitmapName; (void)componentId;
	return (void *)key_function;
}
