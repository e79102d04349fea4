/* Stand-in for libartnet: only the functions that ArtNetSend.cs calls, doing the real Art-Net work
 * over UDP port 6454. The Makefile builds it as the 32-bit libartnet.so beside the plug-in. */
#include <arpa/inet.h>
#include <stddef.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

enum { ARTNET_ENABLE_INPUT = 0x40, ARTNET_ENABLE_OUTPUT = 0x80, ARTNET_INPUT_PORT = 1 };
enum { OP_POLL = 0x2000, OP_REPLY = 0x2100, OP_DMX = 0x5000, ARTNET_PORT = 6454 };

typedef struct {
    uint8_t ip[4], unused[28];
    char long_name[64];
} entry_t;

typedef struct {
    uint8_t addr, unused[22], status;
} input_port_t;

typedef struct {
    uint8_t status, addr, dmx[512], unused[1078];
} output_port_t;

typedef struct {
    union {
        struct {
            int sd;
            struct in_addr ip, broadcast;
            uint8_t subnet, types[4];
            char short_name[18], long_name[64];
            int dmx_length[4];
            int (*on_dmx)(void *n, int port, void *data);
            int (*on_reply)(void *n, void *packet, void *data);
            void *dmx_data, *reply_data;
            int list_length, cursor;
        };
        uint8_t head[352];
    };
    input_port_t in[4];
    uint8_t gap[27];
    output_port_t out[4];
    entry_t list[16];   /* the node list: the nodes that answered a poll */
} node_t;

/* ArtNetSend's EnablePort and DisablePort write the ports' status bytes here. */
_Static_assert(offsetof(node_t, in[1].status) == 375 + 24, "input port status");
_Static_assert(offsetof(node_t, out[1].status) == 475 + 1592, "output port status");
_Static_assert(offsetof(entry_t, long_name) == 32, "long name of a node list entry");

node_t *artnet_new(const char *ip, int verbose) {
    node_t *n = calloc(1, sizeof *n);
    inet_aton(ip, &n->ip);
    n->broadcast.s_addr = n->ip.s_addr | htonl(0x00FFFFFF);
    return n;
}

int artnet_set_short_name(node_t *n, const char *name) {
    strncpy(n->short_name, name, sizeof n->short_name - 1);
    return 0;
}

int artnet_set_long_name(node_t *n, const char *name) {
    strncpy(n->long_name, name, sizeof n->long_name - 1);
    return 0;
}

int artnet_set_subnet_addr(node_t *n, uint8_t subnet) {
    n->subnet = subnet & 0x0F;
    return 0;
}

int artnet_set_port_type(node_t *n, int port, int settings, int data_code) {
    n->types[port] = settings | data_code;
    return 0;
}

int artnet_set_port_addr(node_t *n, int port, int dir, uint8_t addr) {
    if (dir == ARTNET_INPUT_PORT)
        n->in[port].addr = addr & 0x0F;
    else
        n->out[port].addr = addr & 0x0F;
    return 0;
}

int artnet_disable_port(node_t *n, int port, int dir) {
    n->types[port] &= ~(dir == ARTNET_INPUT_PORT ? ARTNET_ENABLE_INPUT : ARTNET_ENABLE_OUTPUT);
    return 0;
}

int artnet_set_dmx_handler(node_t *n, int (*handler)(void *, int, void *), void *data) {
    n->on_dmx = handler;
    n->dmx_data = data;
    return 0;
}

/* ArtNetSend sets only the reply handler. */
int artnet_set_handler(node_t *n, int which, int (*handler)(void *, void *, void *), void *data) {
    n->on_reply = handler;
    n->reply_data = data;
    return 0;
}

int artnet_start(node_t *n) {
    int on = 1;
    struct sockaddr_in addr = { .sin_family = AF_INET, .sin_port = htons(ARTNET_PORT) };
    n->sd = socket(AF_INET, SOCK_DGRAM, 0);
    setsockopt(n->sd, SOL_SOCKET, SO_REUSEADDR, &on, sizeof on);
    setsockopt(n->sd, SOL_SOCKET, SO_BROADCAST, &on, sizeof on);
    if (bind(n->sd, (struct sockaddr *)&addr, sizeof addr) == 0)
        return 0;
    close(n->sd);
    n->sd = -1;
    return -1;
}

int artnet_stop(node_t *n) {
    close(n->sd);
    n->sd = -1;
    return 0;
}

int artnet_destroy(node_t *n) {
    free(n);
    return 0;
}

int artnet_get_sd(node_t *n) {
    return n->sd;
}

/* Writes the header and sends the packet to port 6454 of to. */
static int send_packet(node_t *n, uint8_t *p, int opcode, size_t length, struct in_addr to) {
    struct sockaddr_in addr = { .sin_family = AF_INET, .sin_port = htons(ARTNET_PORT), .sin_addr = to };
    memcpy(p, "Art-Net", 8);
    p[8] = opcode & 0xFF;
    p[9] = opcode >> 8;
    return sendto(n->sd, p, length, 0, (struct sockaddr *)&addr, sizeof addr) == (ssize_t)length ? 0 : -1;
}

/* ArtNetSend polls every node (ip NULL): the poll is broadcast. */
int artnet_send_poll(node_t *n, const char *ip, int ttm) {
    uint8_t p[14] = { 0 };
    p[11] = 14;
    p[12] = ttm;
    return send_packet(n, p, OP_POLL, sizeof p, n->broadcast);
}

/* Sends to the node list entry target, or broadcasts when target is NULL. */
int artnet_send_dmx(node_t *n, int port, int16_t length, const uint8_t *data, entry_t *target) {
    uint8_t p[18 + 512] = { 0 };
    struct in_addr to = n->broadcast;
    if (target != NULL)
        memcpy(&to, target->ip, 4);
    p[11] = 14;
    p[13] = port;
    p[14] = n->subnet << 4 | n->in[port].addr;
    p[16] = length >> 8;
    p[17] = length & 0xFF;
    memcpy(p + 18, data, length);
    return send_packet(n, p, OP_DMX, 18 + length, to);
}

static int send_reply(node_t *n) {
    uint8_t p[239] = { 0 };
    memcpy(p + 10, &n->ip, 4);
    p[14] = ARTNET_PORT & 0xFF;
    p[15] = ARTNET_PORT >> 8;
    p[19] = n->subnet;
    memcpy(p + 26, n->short_name, sizeof n->short_name);
    memcpy(p + 44, n->long_name, sizeof n->long_name);
    p[173] = 4;
    for (int i = 0; i < 4; i++) {
        p[174 + i] = n->types[i];
        p[178 + i] = n->in[i].status;
        p[182 + i] = n->out[i].status;
        p[186 + i] = n->in[i].addr;
        p[190 + i] = n->out[i].addr;
    }
    return send_packet(n, p, OP_REPLY, sizeof p, n->broadcast);
}

/* Lists or updates the node that sent the ArtPollReply p. */
static void receive_reply(node_t *n, uint8_t *p) {
    int i = 0;
    while (i < n->list_length && memcmp(n->list[i].ip, p + 10, 4) != 0)
        i++;
    if (i == 16)
        return;
    if (i == n->list_length)
        memcpy(n->list[n->list_length++].ip, p + 10, 4);
    memcpy(n->list[i].long_name, p + 44, 63);
    if (n->on_reply != NULL)
        n->on_reply(n, p, n->reply_data);
}

/* Keeps the ArtDmx p for the enabled output ports of its universe. */
static void receive_dmx(node_t *n, uint8_t *p, int received) {
    int length = p[16] << 8 | p[17];
    if (length > 512 || length > received - 18 || p[15] != 0)
        return;
    for (int i = 0; i < 4; i++) {
        if ((n->types[i] & ARTNET_ENABLE_OUTPUT) && p[14] == (n->subnet << 4 | n->out[i].addr)) {
            memcpy(n->out[i].dmx, p + 18, length);
            n->dmx_length[i] = length;
            if (n->on_dmx != NULL)
                n->on_dmx(n, i, n->dmx_data);
        }
    }
}

/* Takes every waiting packet without blocking. */
int artnet_read(node_t *n, int timeout) {
    uint8_t p[18 + 512];
    ssize_t length;
    while ((length = recv(n->sd, p, sizeof p, MSG_DONTWAIT)) >= 0) {
        if (length < 10 || memcmp(p, "Art-Net", 8) != 0)
            continue;
        int opcode = p[8] | p[9] << 8;
        if (opcode == OP_POLL)
            send_reply(n);
        else if (opcode == OP_REPLY && length >= 108 && memcmp(p + 10, &n->ip, 4) != 0)
            receive_reply(n, p);
        else if (opcode == OP_DMX)
            receive_dmx(n, p, length);
    }
    return 0;
}

uint8_t *artnet_read_dmx(node_t *n, int port, int *length) {
    *length = n->dmx_length[port];
    return n->out[port].dmx;
}

node_t *artnet_get_nl(node_t *n) {
    return n;
}

entry_t *artnet_nl_first(node_t *n) {
    n->cursor = 0;
    return n->list_length > 0 ? n->list : NULL;
}

entry_t *artnet_nl_next(node_t *n) {
    return ++n->cursor < n->list_length ? n->list + n->cursor : NULL;
}

int artnet_nl_get_length(node_t *n) {
    return n->list_length;
}
